/*
 * Drives the detail panel for one customer, switching between a read-only address view and an edit
 * mode. Each time the selection changes, command availability is refreshed, and a new customer
 * that is not yet stored opens directly in edit mode. The commands save the customer, delete it
 * after confirmation, request a PDF export through the messenger, create a new site for it, or
 * cancel edits. Saving refuses a customer number that already exists when IsNewOrUpdate is set.
 * Most commands reuse EditCommand's check, so they are enabled only while a stored customer is
 * selected. Successful saves, deletes and cancels all finish through ReturnToAddressView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ClientModels.Models;
using System.Windows.Forms;
using VelvaNix.Message;
using VelvaNix.Properties;
using VelvaNix.Database;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.Management
{
    public class CustomerViewModel : SelectedCustomerViewModel
    {
        private RelayCommand _saveCommand;
        private RelayCommand _selectedCustomerForPdfCommmand;
        private RelayCommand _deleteCustomerCommmand;
        private RelayCommand _newSiteCommand;

        private AddressEditViewModus _viewModus;
        private RelayCommand _editCommand;
        private RelayCommand _cancelCommand;

        public AddressEditViewModus ViewModus
        {
            get { return _viewModus; }
            set { Set(ref _viewModus, value); }
        }

        public CustomerViewModel(string messageToken) : base(messageToken)
        {
            ViewModus = AddressEditViewModus.Address;
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
            // These commands' CanExecute depends on SelectedCustomer, which RelayCommand does not
            // watch, so the bound controls are re-queried here. Save and Cancel have no
            // CanExecute, so they are not refreshed.
            SelectedCustomerForPdfCommmand.RaiseCanExecuteChanged();
            DeleteCustomerCommmand.RaiseCanExecuteChanged();
            NewSiteCommand.RaiseCanExecuteChanged();
            EditCommand.RaiseCanExecuteChanged();
            // A customer that is not stored yet can only be edited, so the address view is
            // skipped.
            if (SelectedCustomer != null && !SelectedCustomer.IsSavedInDB)
            {
                ViewModus = AddressEditViewModus.Edit;
            }
            else
            {
                ViewModus = AddressEditViewModus.Address;
            }
        }

        private void ReturnToAddressView()
        {
            // The base class's update runs before the mode switch back to the read-only view.
            CustomerOrSiteUpdate();
            ViewModus = AddressEditViewModus.Address;
        }

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new RelayCommand(
                            () =>
                            {
                                // The duplicate-number check only runs when IsNewOrUpdate is set.
                                // If the number is a duplicate, a warning is shown and the command
                                // returns, so nothing is saved and the panel stays in edit mode.
                                if (IsNewOrUpdate)
                                {
                                    if (RepositoryAccess.Repo.DoesCustomerNrExist(SelectedCustomer.CustomerNo))
                                    {
                                        MessageBox.Show(Resources.CustomerNoAlreadyExists, @"VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        return;
                                    }
                                }
                                SelectedCustomer.SaveToRepo();
                                ReturnToAddressView();
                            }));
            }
        }

        public RelayCommand SelectedCustomerForPdfCommmand
        {
            get
            {
                return _selectedCustomerForPdfCommmand ??
                       (_selectedCustomerForPdfCommmand = new RelayCommand(
                            () => 
                            {
                                MessengerInstance.Send(new PDFExportMessage() { Customer = SelectedCustomer });
                            },
                            () => EditCommand.CanExecute(null) && LicenseLimitationModel.CanExportPdf));
            }
        }

        public RelayCommand DeleteCustomerCommmand
        {
            get
            {
                return _deleteCustomerCommmand ??
                       (_deleteCustomerCommmand = new RelayCommand(
                            () =>
                            {
                                string caption = Resources.Delete;
                                string message = $"{Resources.Customer}: {SelectedCustomer.FirstName} {SelectedCustomer.LastName}\n\n{Resources.ReallyDelete}";
                                // Only "No" aborts; closing the box any other way counts as
                                // confirmation.
                                if (MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                    return;

                                SelectedCustomer.DeleteFromRepo();
                                // Sending null on the shared token clears the selection in the
                                // listeners, including the list.
                                MessengerInstance.Send<CustomerModel>(null, MessageToken);

                                ReturnToAddressView();
                            }, () => EditCommand.CanExecute(null)));
            }
        }

        public RelayCommand NewSiteCommand
        {
            get
            {
                return _newSiteCommand ??
                       (_newSiteCommand = new RelayCommand(
                            () =>
                            {
                                // The new site is numbered from the repository, linked to the
                                // selected customer and left unsaved. It is handed over on the
                                // shared token to whichever view model edits sites.
                                var site = new SiteModel(RepositoryAccess.Repo)
                                {
                                    SiteNo = RepositoryAccess.Repo.GetNextSiteNr().ToString(),
                                    Customer = SelectedCustomer
                                };
                                OnCustomerOrSiteNoChanged();
                                MessengerInstance.Send(site, MessageToken);
                            },
                            () => {
                                // Every availability check loads all sites to count them. The
                                // command is enabled while that count is below the license
                                // maximum; for example, with a maximum of 100, the 100th stored
                                // site disables it.
                                List<SiteModel> sites = new List<SiteModel>(RepositoryAccess.Repo.GetAllObjects<SiteModel>(true));
                                var checkLicense = sites.Count < LicenseLimitationModel.MaxCountSites;
                                return EditCommand.CanExecute(null) && checkLicense;
                            }));
            }
        }

        public RelayCommand EditCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand(() =>
                {
                    ViewModus = AddressEditViewModus.Edit;
                }, () => SelectedCustomer != null && SelectedCustomer.IsSavedInDB));
            }

        }

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    // For a stored customer, reloading from the repository discards unsaved edits.
                    // For a new, unsaved customer, the selection is cleared and a go-back message
                    // is sent instead.
                    if (EditCommand.CanExecute(null))
                    {
                        SelectedCustomer.LoadFromRepo();
                    }
                    else
                    {
                        MessengerInstance.Send<CustomerModel>(null, MessageToken);
                        MessengerInstance.Send(new object(), ViewModelLocator.GoBackToken);
                    }
                    ReturnToAddressView();
                }));
            }

        }
    }
}
