/*
 * Shows and edits the selected customer, switching between a read-only address mode and an edit
 * mode. When the selection changes, the command states are refreshed and the mode is chosen: a
 * customer not yet saved in the database opens in Edit, and any other selection opens in Address.
 * Save, delete and cancel all end in ReturnToAddressView, which calls the base
 * CustomerOrSiteUpdate before switching back to Address. Most commands need a selected customer
 * that is saved in the database, and PDF export and new sites also depend on license limits.
 */
using ClientModels;
using VelvaNix.DataBase;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Message;
using System.Collections.Generic;
using VelvaNix.Model;

namespace VelvaNix.ViewModel
{
    public class CustomerViewModel : SelectedCustomerViewModel
    {
        /// <summary>
        /// Address is the read-only display and Edit is the editable form. The view binds to
        /// ViewModus to switch between them.
        /// </summary>
        public enum AddressEditViewModus
        {
            Address,	    // Address
            Edit		    // Edit
        }

        private AddressEditViewModus _viewModus;

        private RelayCommand _saveCommand;
        private RelayCommand _selectedCustomerForPdfCommmand;
        private RelayCommand _deleteCustomerCommmand;
        private RelayCommand _newSiteCommand;
        private RelayCommand _editCommand;
        private RelayCommand _cancelCommand;

        public CustomerViewModel(string messageToken) : base(messageToken)
        {
            ViewModus = AddressEditViewModus.Address;
        }

        public AddressEditViewModus ViewModus
        {
            get => _viewModus;
            set => Set(ref _viewModus, value);
        }

        #region SaveCommand

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand
                                               = new RelayCommand(SaveCustomerExecute));

        private void SaveCustomerExecute()
        {
            // When the base class reports a new or updated customer, a customer number that
            // already exists stops the save with a warning. The view stays in Edit mode so the
            // number can be changed.
            if (IsNewOrUpdate)
            {
                if (RepositoryAccess.Repo.DoesCustomerNrExist(SelectedCustomer.CustomerNo))
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.CustomerNoAlreadyExists, "VelvaNix",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
            }

            SelectedCustomer.SaveToRepo(false);
            ReturnToAddressView();
        }

        #endregion

        protected override void SelectedCustomerDidChange()
        {
            base.SelectedCustomerDidChange();
            // RelayCommand does not re-check by itself, so each command is told to re-evaluate
            // EditCanExecute for the new selection.
            SelectedCustomerForPdfCommmand.RaiseCanExecuteChanged();
            DeleteCustomerCommmand.RaiseCanExecuteChanged();
            NewSiteCommand.RaiseCanExecuteChanged();
            EditCommand.RaiseCanExecuteChanged();

            // A null selection falls into the else branch and shows Address mode.
            if (SelectedCustomer != null && !SelectedCustomer.IsSavedInDB)
            {
                ViewModus = AddressEditViewModus.Edit;
            }
            else
            {
                ViewModus = AddressEditViewModus.Address;
            }
        }

        #region SelectedCustomerForPdfCommmand

        public RelayCommand SelectedCustomerForPdfCommmand => _selectedCustomerForPdfCommmand ?? (
                                                    _selectedCustomerForPdfCommmand = new RelayCommand(
                                                        SelectedCustomerForPdfExecute, SelectedCustomerForPdfCanExecute));

        private bool SelectedCustomerForPdfCanExecute()
        {
            // Needs a saved selected customer and a license that allows PDF export.
            return EditCanExecute() && LicenseLimitationModel.CanExportPdf;
        }

        private void SelectedCustomerForPdfExecute()
        {
            // Sent without a token, so it reaches receivers registered for PDFExportMessage
            // without a token.
            MessengerInstance.Send(new PDFExportMessage { Customer = SelectedCustomer });
        }

        #endregion

        #region DeleteCustomerCommmand

        public RelayCommand DeleteCustomerCommmand => _deleteCustomerCommmand ?? (
                                                    _deleteCustomerCommmand = new RelayCommand(
                                                        DeleteCustomerExecute, EditCanExecute));

        private void DeleteCustomerExecute()
        {
            var result = System.Windows.Forms.MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix",
                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

            // Only an explicit No cancels. Otherwise the customer is removed and the selection is
            // cleared for listeners on the token.
            if (result == System.Windows.Forms.DialogResult.No) return;

            SelectedCustomer.DeleteFromRepo();
            MessengerInstance.Send<CustomerModel>(null, MessageToken);
            ReturnToAddressView();
        }

        #endregion

        #region NewSiteCommand

        public RelayCommand NewSiteCommand => _newSiteCommand ?? (_newSiteCommand =
                                                  new RelayCommand(NewSiteExecute, NewSiteCanExecute));

        private bool NewSiteCanExecute()
        {
            // Every CanExecute check loads all sites to count them. For example, with
            // MaxCountSites at 50 and 50 sites stored, the command is disabled. The
            // non-short-circuit & evaluates both sides.
            var sites = new List<SiteModel>(RepositoryAccess.Repo.GetAllObjects<SiteModel>(true));
            var siteLimitExeeded = sites.Count >= LicenseLimitationModel.MaxCountSites; // NewSite is only allowed if not LimitExceeded
            return EditCanExecute() & (!siteLimitExeeded);
        }

        private void NewSiteExecute()
        {
            // The new site is not saved here. It is linked to the selected customer and sent under
            // the token to whichever receiver handles SiteModel messages.
            SiteModel newSite = new SiteModel(RepositoryAccess.Repo)
            {
                SiteNo = RepositoryAccess.Repo.GetNextSiteNr().ToString(),
                Customer = SelectedCustomer
            };
            OnCustomerOrSiteNoChanged();
            MessengerInstance.Send(newSite, MessageToken);
        }

        #endregion

        #region EditCommand

        public RelayCommand EditCommand => _editCommand ?? (_editCommand =
                                               new RelayCommand(EditCommandExecute, EditCanExecute));

        private bool EditCanExecute()
        {
            return SelectedCustomer != null && SelectedCustomer.IsSavedInDB;
        }

        private void EditCommandExecute()
        {
            ViewModus = AddressEditViewModus.Edit;
        }

        #endregion

        #region CancelCommand

        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand =
                                                 new RelayCommand(CancelCommandExecute));

        private void CancelCommandExecute()
        {
            // A saved customer drops its edits by reloading from the repository. An unsaved new
            // customer is discarded by clearing the selection and navigating back through
            // GoBackToken.
            if (EditCanExecute())
            {
                // reload customer
                SelectedCustomer.LoadFromRepo();
            }
            else
            {
                MessengerInstance.Send<CustomerModel>(null, MessageToken);
                MessengerInstance.Send<object>(new object(), ViewModelLocator.GoBackToken);
            }

            ReturnToAddressView();
        }

        #endregion

        private void ReturnToAddressView()
        {
            // The base update runs before the mode switch, so the mode changes only after
            // listeners are told.
            CustomerOrSiteUpdate();
            ViewModus = AddressEditViewModus.Address;
        }
    }
}
