/*
 * Shows the site linked to the measurement or Modbus device selected under this instance's message
 * token, and lets the user make it the active site. Selection messages store the container and
 * start a background lookup, and "DataBaseUpdate" broadcasts repeat the lookup for the stored
 * container. The command broadcasts the site under "SiteChanged" and then asks for the
 * measurements to be reloaded.
 */
using System.Linq;
using System.Threading.Tasks;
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
    public class SiteInfoViewModel : ViewModelBase
    {
        private string _messageToken;
        private ClientModels.Interfaces.IMeasurementDateContainer _container;
        protected SiteModel _selectedSite;

        private RelayCommand _selectedSiteCommand;

        public SiteInfoViewModel(string messageToken)
        {
            _messageToken = messageToken;
            MessengerInstance.Register<TableReferenceModel>(this, "DataBaseUpdate",
                tabRef => _ = LoadSelectedSiteAsync());

            MessengerInstance.Register<MeasurementDateContainer>(this, _messageToken,
                selectedMeasurement =>
                {
                    _container = selectedMeasurement;
                    _ = LoadSelectedSiteAsync();
                });
            
            MessengerInstance.Register<BaseSavedModbusDevice>(this, _messageToken,
                device =>
                {
                    _container = device;
                    _ = LoadSelectedSiteAsync();
                    
                });
        }

        public SiteModel SelectedSite
        {
            get => _selectedSite;
            set
            {
                if (Set(ref _selectedSite, value))
                {
                    // The lookup sets SelectedSite on a pool thread, so the can-execute refresh is
                    // sent to the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedSiteCommand.RaiseCanExecuteChanged());
                }
            }
        }

        public Task LoadSelectedSiteAsync()
        {
            return Task.Run(() =>
            {
                 // With no container the lookup does nothing, and the current site stays.
                 if (_container == null) return;
                
                var refList = RepositoryAccess.Repo
                    .GetTableRefWithTypIDAndRef2(
                        (int) TableReferenceModel.TabRefType.RefSiteToMeasurementContainer,
                        _container.MeasurementDate.BlobModel.ID).ToList();
                // Only the first reference found is used; if there is none, the site is cleared to
                // null.
                SelectedSite =
                    refList.Count > 0
                        ? RepositoryAccess.Repo.GetObjectWithID<SiteModel>(refList.First().RefId1)
                        : default;
            });
        }
        
        public RelayCommand SelectedSiteCommand => 
            _selectedSiteCommand ??= new RelayCommand(() =>
            {
                MessengerInstance.Send(SelectedSite, "SiteChanged");
                MessengerInstance.Send(new object(), ViewModelLocator.LoadMeasurements);
            }, () => SelectedSite != null);
    }
}
