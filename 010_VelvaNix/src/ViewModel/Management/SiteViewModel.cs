/*
 * Shows one site either read-only or in edit mode and offers commands to save, delete, edit,
 * cancel, pick a customer and export a PDF. Selecting a site refreshes each command's enabled
 * state and picks the mode: unsaved sites open in Edit, all others in Address. Delete and PDF
 * export reuse EditCommand's predicate, so they also need a saved site. Saving, deleting and
 * cancelling all finish through ReturnToAddressView.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Database;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System.Windows.Forms;
using ClientModels.Models;
using ClientModels.Interfaces;

namespace VelvaNix.ViewModel.Management
{
    public class SiteViewModel : SelectedCustomerAndSiteViewModel
    {
        private AddressEditViewModus _viewModus;

        public SiteViewModel(string messageToken) : base(messageToken)
        {
            ViewModus = AddressEditViewModus.Address;

            // A customer picked in the selection window is assigned; in Edit mode it is kept
            // until Save or Cancel, otherwise it is saved at once.
            MessengerInstance.Register<CustomerModel>(this, ViewModelLocator.CustomerSelectionToken, customer =>
            {
                if (SelectedSite != null)
                {
                    SelectedSite.Customer = customer;
                    if (ViewModus != AddressEditViewModus.Edit)
                        SelectedSite.SaveToRepo();
                }
            });
        }

        public AddressEditViewModus ViewModus
        {
            get => _viewModus;
            set => Set(ref _viewModus, value);
        }

        private void ReturnToAddressView()
        {
            CustomerOrSiteUpdate();
            ViewModus = AddressEditViewModus.Address;
        }

        protected override void OnSelectedSiteChanged()
        {
            base.OnSelectedSiteChanged();

            // CheckBeginInvokeOnUI runs the block at once on the UI thread and queues it there
            // from other threads, so bound buttons re-query CanExecute after every selection
            // change.
            DispatcherHelper.CheckBeginInvokeOnUI(()=> {
                SaveCommand.RaiseCanExecuteChanged();
                DeleteSiteCommmand.RaiseCanExecuteChanged();
                SelectSiteForPdfCommmand.RaiseCanExecuteChanged();
                EditCommand.RaiseCanExecuteChanged();
            });

            // A null selection also ends in Address mode.
            if (SelectedSite != null && !SelectedSite.IsSavedInDB)
            {
                ViewModus = AddressEditViewModus.Edit;
            }
            else
            {
                ViewModus = AddressEditViewModus.Address;
            }
        }

        #region Commands

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand => _saveCommand ?? (_saveCommand = new RelayCommand(() =>
        {
            if (SelectedCustomerViewModel.IsNewOrUpdate)
            {
                // The duplicate-number check runs only while
                // SelectedCustomerViewModel.IsNewOrUpdate is set; a taken number shows a warning
                // and returns before anything is saved or the mode changes.
                if (RepositoryAccess.Repo.DoesSiteNrExist(SelectedSite.SiteNo))
                {
                    System.Windows.Forms.MessageBox.Show(Resources.SiteNoAlreadyExists, "VelvaNix",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            SelectedSite.SaveToRepo();
            // This assignment runs OnSelectedSiteChanged for the new instance. The line after it
            // then makes Address the final mode and ends the new-number check, as saving a
            // customer does.
            SelectedSite = new SiteModel(RepositoryAccess.Repo, SelectedSite); // creates a new one with same customer
            ReturnToAddressView();

            // Listeners on MessageToken receive the new instance created after saving, not the one
            // that was saved.
            MessengerInstance.Send<SiteModel>(SelectedSite, MessageToken);
        }, () => 
        {
            return SelectedSite != null;
        }));

        private RelayCommand _deleteSiteCommmand;

        public RelayCommand DeleteSiteCommmand => _deleteSiteCommmand ?? (_deleteSiteCommmand = new RelayCommand(() =>
        {
            var caption = Resources.Delete;
            // The prompt shows the site number; answering No leaves the site and the mode
            // unchanged.
            var message = Resources.SiteNo + ": " + SelectedSite.SiteNo + "\n\n" + Resources.ReallyDelete;
            if (System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                return;

            SelectedSite.DeleteFromRepo();
            // After deleting, null goes out on MessageToken instead of a site.
            MessengerInstance.Send<SiteModel>(null, MessageToken);
            ReturnToAddressView();
        }, () => EditCommand?.CanExecute(null) == true ));

        public RelayCommand SelectCustomerCommand =>
            new RelayCommand(() => MessengerInstance.Send<object>(new object(), ViewModelLocator.ShowCustomerSelection),
                false);

        private RelayCommand _selectSiteForPdfCommmand;

        public RelayCommand SelectSiteForPdfCommmand => _selectSiteForPdfCommmand ?? (_selectSiteForPdfCommmand = new RelayCommand(() =>
        {
            MessengerInstance.Send<PDFExportMessage>(new PDFExportMessage()
                { Site = SelectedSite});
        }, () => EditCommand?.CanExecute(null) == true && LicenseLimitationModel.CanExportPdf));

        private RelayCommand _editCommand;

        public RelayCommand EditCommand => _editCommand ?? (_editCommand = new RelayCommand(() =>
                                               {
                                                   ViewModus = AddressEditViewModus.Edit;
                                               },
                                               () => SelectedSite != null && SelectedSite.IsSavedInDB));

        public RelayCommand CancelCommand => new RelayCommand(() =>
        {
            // For a saved site the fields are reloaded from the repository, which also undoes a
            // customer assigned in Edit mode but not yet saved; for an unsaved site nothing is
            // reloaded.
            if (EditCommand?.CanExecute(null) == true) SelectedSite.LoadFromRepo(); // restore Data from Database
            ReturnToAddressView();
        }, false);

        #endregion



    }
}
