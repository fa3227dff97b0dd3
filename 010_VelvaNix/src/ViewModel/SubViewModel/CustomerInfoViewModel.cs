/*
 * Shows the customer who owns the measurement or Modbus device selected under this instance's
 * message token, and lets the user make that customer the active one. Each selection message
 * stores the container and reruns a lookup chain, and each "DataBaseUpdate" broadcast reruns it
 * for the stored container. The chain follows a table reference from the measurement blob to a
 * site, then goes from the site to its customer. The two static lookups work without an instance.
 * The command broadcasts the customer under "CustomerChanged" and then asks for the measurements
 * to be reloaded.
 */
using ClientModels.Models;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class CustomerInfoViewModel : ViewModelBase
    {
        private readonly string _messageToken;
        private ClientModels.Interfaces.IMeasurementDateContainer _container;
        protected CustomerModel _selectedCustomer;

        private RelayCommand _selectedCustomerCommand;

        public CustomerInfoViewModel(string messageToken)
        {
            _messageToken = messageToken;
            // A database update reads the customer again for the container already held, so
            // changed site or customer links show up.
            MessengerInstance.Register<TableReferenceModel>(this, "DataBaseUpdate",
                tabRef => LoadSelectedCustomer());

            MessengerInstance.Register<MeasurementDateContainer>(this, _messageToken,
                selectedMeasurement =>
                {
                    _container = selectedMeasurement;
                    LoadSelectedCustomer();
                });

            MessengerInstance.Register<BaseSavedModbusDevice>(this, _messageToken,
                device =>
                {
                    _container = device;
                    LoadSelectedCustomer();
                });
        }

        public CustomerModel SelectedCustomer
        {
            get => _selectedCustomer;
            set
            {
                // Set returns true only when the value really changes, and the can-execute refresh
                // is queued so it runs on the UI thread whichever thread set the value.
                if (Set(ref _selectedCustomer, value))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedCustomerCommand.RaiseCanExecuteChanged());
                }
            }
        }

        private void LoadSelectedCustomer()
        {
            var site = LoadSiteForMeasurement(_container);
            SelectedCustomer = LoadCustomerForSite(site);
        }

        public static SiteModel LoadSiteForMeasurement(
            ClientModels.Interfaces.IMeasurementDateContainer container)
        {
            // A null container gives null, so SelectedCustomer is cleared and the command is
            // disabled.
            if (container == null) return default;
            var refList = RepositoryAccess.Repo
                .GetTableRefWithTypIDAndRef2(
                    (int) TableReferenceModel.TabRefType.RefSiteToMeasurementContainer,
                    container.MeasurementDate.BlobModel.ID);
            // Only the first reference is used because the loop returns on its first item, and an
            // empty list falls through to null.
            foreach (var tableReferenceModel in refList)
            {
                return RepositoryAccess.Repo.GetObjectWithID<SiteModel>(tableReferenceModel.RefId1);
            }

            return default;
        }

        public static CustomerModel LoadCustomerForSite(SiteModel site)
        {
            if (site == null) return default;
            return RepositoryAccess.Repo.GetObjectWithID<CustomerModel>(site.CustomerID);
        }

        public RelayCommand SelectedCustomerCommand =>
            _selectedCustomerCommand ??= new RelayCommand(SelectedCustomerExecute, SelectCustomerCanExecute);

        private bool SelectCustomerCanExecute()
        {
            return SelectedCustomer != null;
        }

        private void SelectedCustomerExecute()
        {
            MessengerInstance.Send(SelectedCustomer, "CustomerChanged");
            MessengerInstance.Send(new object(), ViewModelLocator.LoadMeasurements);
        }
    }
}
