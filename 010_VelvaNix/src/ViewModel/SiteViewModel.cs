/*
 * Shows and edits one site, switching between an address view and an edit view through ViewModus.
 * A new, unsaved site opens in edit mode. A saved site opens in address mode and can be edited,
 * cancelled by reloading from the repository, deleted or sent to PDF export. Saving stores the
 * site and publishes a fresh SiteModel under MessageToken. A customer chosen under the
 * customer-selection token is assigned to the current site and saved at once.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

using DatabaseClasses;
using VelvaNix.DataBase;

using ClientModels;
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Message;
using VelvaNix.Model;

using MessageBox = System.Windows.MessageBox;

namespace VelvaNix.ViewModel
{
    public class SiteViewModel : SelectedCustomerAndSiteViewModel
    {
        #region Properties



        private CustomerViewModel.AddressEditViewModus _viewModus;
        public CustomerViewModel.AddressEditViewModus ViewModus
        {
            get
            {
                return _viewModus;
            }
            set
            {
                Set(ref _viewModus, value);
            }
        }


        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SiteViewModel class.
        /// </summary>
        public SiteViewModel(string messageToken) : base(messageToken)
        {
            ViewModus = CustomerViewModel.AddressEditViewModus.Address;
            // A customer picked elsewhere is written to the current site and saved right away,
            // without the Save command. With no site selected, the pick is ignored.
            MessengerInstance.Register<CustomerModel>(this, ViewModelLocator.CustomerSelectionToken,
             customer =>
             {
                 if (SelectedSite != null)
                 {
                     SelectedSite.Customer = customer;
                     SelectedSite.SaveToRepo(false);
                 }
             });
        }

        #endregion

        #region Selected Site

        protected override void SelectedSiteDidChange()
        {
            base.SelectedSiteDidChange();


            // The command states depend on SelectedSite, so they are refreshed on the UI thread,
            // either directly or through the dispatcher when called from another thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                SaveCommand.RaiseCanExecuteChanged();
                DeleteSiteCommmand.RaiseCanExecuteChanged();
                SelectSiteForPdfCommmand.RaiseCanExecuteChanged();
                EditCommand.RaiseCanExecuteChanged();
            });

            // Only an unsaved site forces edit mode; a null site or a saved one shows the address
            // view.
            if (SelectedSite != null && SelectedSite.IsSavedInDB == false)
            {
                ViewModus = CustomerViewModel.AddressEditViewModus.Edit;
            }
            else
            {
                ViewModus = CustomerViewModel.AddressEditViewModus.Address;
            }
        }

        #endregion

        #region SaveCommand

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand
                    ?? (_saveCommand = new RelayCommand(
                    SaveExecute,
                    SaveCanExecute));
            }
        }

        /// <summary>
        /// When the customer view model reports a new or updated record, a site number that already
        /// exists in the repository stops the save with a warning. Otherwise the site is saved,
        /// replaced by a new SiteModel built from it, and published under MessageToken.
        /// </summary>
        private void SaveExecute()
        {
            if (SelectedCustomerViewModel.IsNewOrUpdate)
            {
                if (RepositoryAccess.Repo.DoesSiteNrExist(SelectedSite.SiteNo))
                {
                    System.Windows.Forms.MessageBox.Show(
                        Properties.Resources.SiteNoAlreadyExists,
                        "VelvaNix", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }
            }

            SelectedSite.SaveToRepo(false);
            // Reset SiteViewModel and make a new SiteModel
            SelectedSite = new SiteModel(DataBase.RepositoryAccess.Repo, SelectedSite);
            ViewModus = CustomerViewModel.AddressEditViewModus.Address;
            MessengerInstance.Send(SelectedSite, MessageToken);
        }
        private bool SaveCanExecute()
        {
            return SelectedSite != null;
        }



        #endregion

        #region DeleteSite

        private RelayCommand _deleteSiteCommmand;

        public RelayCommand DeleteSiteCommmand
        {
            get
            {
                return _deleteSiteCommmand
                    ?? (_deleteSiteCommmand = new RelayCommand(
                    DeleteSiteExecute,
                    DeleteSiteCanExecute));
            }
        }

        /// <summary>
        /// Deleting needs a saved site, the same rule as editing.
        /// </summary>
        private bool DeleteSiteCanExecute()
        {
            return EditCanExecute();
        }

        private void DeleteSiteExecute()
        {
            if (System.Windows.Forms.MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            // After the delete, a null site is sent under MessageToken and the view returns to
            // address mode.
            SelectedSite.DeleteFromRepo();
            MessengerInstance.Send<SiteModel>(null, MessageToken);
            ReturnToAddressView();
        }

        #endregion

        #region SelectCustomerCommand

        private RelayCommand _selectCustomerCommand;

        public RelayCommand SelectCustomerCommand
        {
            get
            {
                return _selectCustomerCommand
                    ?? (_selectCustomerCommand = new RelayCommand(
                    SelectCustomerExecute));
            }
        }

        private void SelectCustomerExecute()
        {
            MessengerInstance.Send<object>(new object(), ViewModelLocator.showCustomerSelection);
        }

        #endregion

        #region SelectCustomerCommand PDF

        private RelayCommand _selectSiteForPdfCommmand;

        public RelayCommand SelectSiteForPdfCommmand
        {
            get
            {
                return _selectSiteForPdfCommmand ?? (_selectSiteForPdfCommmand = new RelayCommand(SelectSiteForPdfExecute, SelectSiteForPdfCanExecute));
            }
        }

        /// <summary>
        /// PDF export needs a saved site and a license that allows PDF export.
        /// </summary>
        private bool SelectSiteForPdfCanExecute()
        {
            return EditCanExecute() && LicenseLimitationModel.CanExportPdf;
        }
        private void SelectSiteForPdfExecute()
        {
            // Sent without a token, so only recipients registered without a token receive it.
            MessengerInstance.Send<PDFExportMessage>(new PDFExportMessage() { Site = SelectedSite });
        }

        #endregion

        #region EditCommand

        private RelayCommand _editCommand;

        public RelayCommand EditCommand
        {
            get
            {
                return _editCommand
                    ?? (_editCommand = new RelayCommand(
                    EditExecute,
                    EditCanExecute));
            }
        }

        private void EditExecute()
        {
            ViewModus = CustomerViewModel.AddressEditViewModus.Edit;
        }

        /// <summary>
        /// True only for a saved site. Delete, PDF export and the reload on cancel all reuse this
        /// rule.
        /// </summary>
        private bool EditCanExecute()
        {
            return SelectedSite != null && SelectedSite.IsSavedInDB;
        }

        #endregion

        #region CancelCommand

        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(
                    CancelCommandExecute));
            }
        }
        /// <summary>
        /// A saved site is reloaded from the repository to drop unsaved edits. An unsaved site is
        /// left as it is before the view returns to address mode.
        /// </summary>
        private void CancelCommandExecute()
        {
            if (EditCanExecute())
            {
                SelectedSite.LoadFromRepo();
            }
            ReturnToAddressView();
        }

        #endregion

        #region helper

        void ReturnToAddressView()
        {
            CustomerOrSiteUpdate();
            ViewModus = CustomerViewModel.AddressEditViewModus.Address;
        }

        #endregion
    }
}
