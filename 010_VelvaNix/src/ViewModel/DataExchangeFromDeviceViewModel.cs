/*
 * Reads stored measurements from a connected device step by step and imports the selected ones
 * into the local database. A container sent by messenger resets all state and becomes the target.
 * CountOfSitesCommand then requests device info and the site count. Each site name is fetched one
 * at a time by index, then the measurement count, then each measurement by index, and every reply
 * handler issues the next request. IsReceiving brackets this chain and gates both commands. Import
 * fetches missing measurement data one selected item at a time, saves every site and notifies
 * other views; connection errors or disconnects reset the state.
 */
using ClientModels;
using DatabaseClasses;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SELROVIA.DADEx.Types;
using VelvaNix.DataBase;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using CommandCommunication.Interface;
using SELROVIA.DADEx.XmlResources;

namespace VelvaNix.ViewModel
{
    public class DataExchangeFromDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts with an empty status and the saved auto-measure setting; when that setting is
        /// true, assigning it runs DetectAutoMeasure over the still-empty Items.
        /// </summary>
        public DataExchangeFromDeviceViewModel()
        {
            Status = "";
            SumUpAutoMeasure = AppSettingsModel.Instance.SumUpAutoMeasure;
            // message from device-command: ConnectionChanged changed
            MessengerInstance.Register<LiveMeasurementContainer>(this, container =>
            {
                // Any container sent without a token is taken as the new device, and the data read
                // from the previous one is discarded.
                ConnectToContainer(container);
            });
            // Message when measurements are deleted on device
            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteOnDeviceFinished, _ => { Items = null; });
        }
        /// <summary>
        /// False while no device is connected.
        /// </summary>
        public bool IsUsb { get => Container != null && Container.Device.ConnectionType == CommandCommunication.Types.ConnectionType.Usb; }

        /// <summary>
        /// Clears every read result and drops the lazily built DeviceInfo and CountOfSites, so they
        /// are rebuilt against the new connector on next use. Passing null, as the disconnect
        /// handler does, leaves the view idle with both commands disabled.
        /// </summary>
        private void ConnectToContainer(LiveMeasurementContainer container)
        {
            Status = "";
            IsReceiving = false;
            Container = container;
            Items = null;
            CountMeasure = null;
            Measurements = null;
            NumMeasurements = 1;
            TotalMeasurements = 10;
            DeviceInfo = null;
            CountOfSites = null;
            CountOfSitesCommand.RaiseCanExecuteChanged();
            ImportSelectedCommand.RaiseCanExecuteChanged();
        }
        private bool _isReceiving = false;
        /// <summary>
        /// Position in the array of selected measurements during an import. It is set to
        /// int.MaxValue when the device answers an info request with null; ImportSelectedExecute
        /// then saves at once, because the fallback path already read full data.
        /// </summary>
        private int _index;

        private void HandleDisconnectEvent(object sender, EventArgs e)
        {
            ConnectToContainer(null);
        }
        private LiveMeasurementContainer _container;
        private LiveMeasurementContainer Container
        {
            get => _container;
            set
            {
                // The old device is unhooked before switching, so a late disconnect from it cannot
                // clear the new state. Set returns true only on a change, so assigning the same
                // container does not subscribe twice.
                if (_container != null && _container != value)
                    _container.Device.Disconnected -= HandleDisconnectEvent;
                if (Set(ref _container, value) && _container != null)
                    _container.Device.Disconnected += HandleDisconnectEvent;
            }
        }
        /// <summary>
        /// Sites are read by index from 0 to count minus 1, and the next index is always
        /// Items.Count. For example, with 3 sites and 1 already received, the next request is for
        /// index 1. Once all names have arrived, the measurement count is requested instead. Each
        /// name reply re-enters here through OnNameOfSiteChanged.
        /// </summary>
        private void CheckGetNameOfSitesOrCountOfMeasure()
        {
            if (Items.Count < CountOfSites.CountOfSites)
            {
                // At this stage NumMeasurements tracks site progress against TotalMeasurements,
                // which holds the site count.
                NumMeasurements = Items.Count;
                NameOfSiteCommand c = new NameOfSiteCommand((uint)Items.Count, RepositoryAccess.Repo);
                c.NameOfSiteChanged += OnNameOfSiteChanged;
                c.StartSend += Container.Connector.SendCommand;
                ConnectToOnConnectionError(c);
                c.InvokeStartSend();
            }
            else
            {
                // The first access to CountMeasure builds the command and resets NumMeasurements
                // to 1.
                CountMeasure.InvokeStartSend();
            }
        }
        private void OnCountOfSitesChanged(CountOfSitesCommand countOfSites)
        {
            // Zero sites means there is nothing to read; ending IsReceiving re-enables the
            // commands.
            if (countOfSites.CountOfSites > 0)
            {
                TotalMeasurements = countOfSites.CountOfSites;
                CheckGetNameOfSitesOrCountOfMeasure();
            }
            else
            {
                IsReceiving = false;
                Status = Resources.NoDataOnDevice;
            }
        }
        private void OnConnectionError(Exception ex)
        {
            // ResetAndUpdate is posted to the UI thread, or run at once when already on it, before
            // the modal message blocks.
            DispatcherHelper.CheckBeginInvokeOnUI(ResetAndUpdate);
            MessageBox.Show(Resources.NoAnswerFromDevice, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        /// <summary>
        /// Every request command built here reports failures to the same handler, so any failed
        /// request ends the whole read or import.
        /// </summary>
        private void ConnectToOnConnectionError(DadexDataModel ddm)
        {
            ddm.ErrorOccurred += OnConnectionError;
        }

        private DeviceInfoModel _deviceInfo;
        private DeviceInfoModel DeviceInfo
        {
            get
            {
                if (_deviceInfo == null && Container != null)
                {
                    _deviceInfo = new DeviceInfoModel((Address)1800, RepositoryAccess.Repo);
                    _deviceInfo.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(_deviceInfo);
                }
                return _deviceInfo;
            }
            set => Set(ref _deviceInfo, value);
        }
        private void OnNameOfSiteChanged(NameOfSiteCommand noc)
        {
            Items.Add(new DataExchangeSite(noc));
            ImportSelectedCommand.RaiseCanExecuteChanged();
            CheckGetNameOfSitesOrCountOfMeasure();
        }

        /// <summary>
        /// NumMeasurements is 1-based while the device index is 0-based. With a count of 5,
        /// requests go for indices 0 to 4, and the sixth call, with NumMeasurements at 6, ends
        /// receiving. Devices whose version supports data storage are asked only for info; others
        /// send the full measurement.
        /// </summary>
        private void CheckGetMeasurements()
        {
            if (NumMeasurements <= CountMeasure.CountOfMeasurements)
            {
                if (Container.DeviceInfo.DeviceInfo.DadexVersion.IsDatastorageSupported)
                {
                    GetMeasurementInfoCommand c = new GetMeasurementInfoCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                    c.GetMeasurementInfoChanged += OnMeasurementInfoChanged;
                    c.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(c);
                    c.InvokeStartSend();
                }
                else
                {
                    GetMeasurementCommand c = new GetMeasurementCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                    c.GetMeasurementChanged += OnMeasurementChanged;
                    c.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(c);
                    c.InvokeStartSend();
                }
                Status = Resources.WaitingForData;
            }
            else
            {
                IsReceiving = false;
            }
        }
        private void OnMeasurementInfoChanged(SavedMeasurementInfo? measureInfo)
        {
            // A null reply means no info was delivered. The full measurement at the same index is
            // requested instead, and int.MaxValue makes the later import skip per-item fetching.
            if (measureInfo.HasValue)
            {
                DataExchangeMeasurement dem = new DataExchangeMeasurement(measureInfo.Value, DeviceInfo, GetControlLoader());
                // Measurements failing the check are dropped but still counted, so the loop keeps
                // advancing.
                if (dem.IsMeasurementOK)
                {
                    // A measurement whose site ID matches no received site stays in Measurements
                    // but appears under no site.
                    foreach (var item in Items)
                    {
                        if (item.SiteID == dem.SiteID)
                        {
                            item.AddItem(dem);
                            break;
                        }
                    }
                    Measurements.Add(dem);
                }
                NumMeasurements++;
                CheckGetMeasurements();
            }
            else
            {
                _index = int.MaxValue;
                GetMeasurementCommand c = new GetMeasurementCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                c.GetMeasurementChanged += OnMeasurementChanged;
                c.StartSend += Container.Connector.SendCommand;
                ConnectToOnConnectionError(c);
                c.InvokeStartSend();
            }
        }
        /// <summary>
        /// Prefers the controls already loaded on the container's measurement control. It falls
        /// back to the XML resource for the device's serial and country only when those are null.
        /// </summary>
        private IResourceLoader<Controls> GetControlLoader()
        {
            var deviceInfo = Container.DeviceInfo.DeviceInfo;
            var XmlResource = XmlRessourceFactory.Instance.GetResourceModelForDevice(deviceInfo.MIN.Serial, deviceInfo.Country.ToString());
            IResourceLoader<Controls> controlLoader = Container.MeasurementControl.Controls ?? XmlResource.ControlLoader;
            return controlLoader;
        }
        private void OnCountOfMeasureChanged(CountOfMeasurementsCommand countOfMeasure)
        {
            TotalMeasurements = countOfMeasure.CountOfMeasurements;
            CheckGetMeasurements();
            // Resets the import position after the first measurement request has been issued.
            _index = 0;
        }
        /// <summary>
        /// Handles full-data replies from the read loop or the fallback path. Unlike the info path,
        /// an unknown site ID gets a new site named "Unassigned". Changes to the bound sites go
        /// through the dispatcher, while the plain Measurements list is appended directly.
        /// </summary>
        private void OnMeasurementChanged(SavedMeasurement measurement, List<byte> measureData)
        {
            DataExchangeMeasurement dem = new DataExchangeMeasurement(measurement, DeviceInfo, GetControlLoader());
            dem.AddMeasureData(measureData);
            if (dem.IsMeasurementOK)
            {
                DataExchangeSite item = Items.Where(i => i.SiteID == dem.SiteID).FirstOrDefault();
                if (item == null)
                {
                    NameOfSiteCommand noc = new NameOfSiteCommand(dem.SiteID, RepositoryAccess.Repo) { SiteID = dem.SiteID, NameOfSite = "Unassigned" };
                    var site = new DataExchangeSite(noc);
                    site.AddItem(dem);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => Items.Add(site));
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => item.AddItem(dem));
                }
                Measurements.Add(dem);
            }
            NumMeasurements++;
            CheckGetMeasurements();
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }
        private bool _sumUpAutoMeasure;
        /// <summary>
        /// Toggling groups or ungroups automatic measurements in every site at once.
        /// </summary>
        public bool SumUpAutoMeasure
        {
            get => _sumUpAutoMeasure;
            set
            {
                if (Set(ref _sumUpAutoMeasure, value))
                {
                    if (value)
                    {
                        DetectAutoMeasure();
                    }
                    else
                    {
                        DissolveAutoMeasure();
                    }
                }
            }
        }
        private void DetectAutoMeasure()
        {
            foreach (var item in Items)
            {
                item.DetectAutoMeasure();
            }
        }
        private void DissolveAutoMeasure()
        {
            foreach (var item in Items)
            {
                item.DissolveAutoMeasure();
            }
        }
        /// <summary>
        /// Entering stops the container's control timer. Leaving restarts it, clears the status,
        /// regroups auto measurements if enabled and checks continuous measurements in every site.
        /// The CanExecute of both commands depends on this flag, so both are refreshed on any
        /// change.
        /// </summary>
        public bool IsReceiving
        {
            get => _isReceiving;
            set
            {
                if (Set(ref _isReceiving, value))
                {
                    if (_isReceiving)
                    {
                        Container.ControlTimer?.Stop();
                        Status = Resources.WaitingForData;
                    }
                    else
                    {
                        // Container may be null here after a disconnect.
                        Container?.ControlTimer?.Start();
                        Status = "";
                        if (SumUpAutoMeasure)
                            DetectAutoMeasure();
                        CheckContinuousMeasurements();
                    }
                    CountOfSitesCommand.RaiseCanExecuteChanged();
                    ImportSelectedCommand.RaiseCanExecuteChanged();
                }
            }
        }
        private void CheckContinuousMeasurements()
        {
            foreach (var item in Items)
            {
                item.CheckContinuousMeasure();
            }
        }
        private ObservableCollection<DataExchangeSite> _items;
        /// <summary>
        /// Never returns null: a null assignment is replaced by a new empty collection on the next
        /// read, which is how the resets clear the list.
        /// </summary>
        public ObservableCollection<DataExchangeSite> Items
        {
            get => _items ?? (_items = new ObservableCollection<DataExchangeSite>());
            set => Set(ref _items, value);
        }

        private int _numMeasurements;
        public int NumMeasurements
        {
            get => _numMeasurements;
            set => Set(ref _numMeasurements, value);
        }
        private int _totalMeasurements;
        public int TotalMeasurements
        {
            get => _totalMeasurements;
            set => Set(ref _totalMeasurements, value);
        }
        private List<DataExchangeMeasurement> _measurements;
        public List<DataExchangeMeasurement> Measurements
        {
            // Same lazy pattern as Items, so resetting to null yields an empty list.
            get => _measurements ?? (_measurements = new List<DataExchangeMeasurement>());
            set => Set(ref _measurements, value);
        }
        private CountOfSitesCommand _countOfSites;
        /// <summary>
        /// Built lazily once per container and reused across repeated reads; returns null while no
        /// container is set.
        /// </summary>
        public CountOfSitesCommand CountOfSites
        {
            get
            {
                if (_countOfSites == null && Container != null)
                {
                    _countOfSites = new CountOfSitesCommand(RepositoryAccess.Repo);
                    _countOfSites.CountOfSitesChanged += OnCountOfSitesChanged;
                    _countOfSites.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(_countOfSites);
                }
                return _countOfSites;
            }
            set => Set(ref _countOfSites, value);
        }
        private CountOfMeasurementsCommand _countMeasure;
        /// <summary>
        /// Rebuilt for each read, because CountOfSitesCommand sets it to null.
        /// </summary>
        public CountOfMeasurementsCommand CountMeasure
        {
            get
            {
                if (_countMeasure == null && Container != null)
                {
                    NumMeasurements = 1;
                    _countMeasure = new CountOfMeasurementsCommand(RepositoryAccess.Repo);
                    _countMeasure.CountOfMeasurementsChanged += OnCountOfMeasureChanged;
                    _countMeasure.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(_countMeasure);
                }
                return _countMeasure;
            }
            set => Set(ref _countMeasure, value);
        }

        private RelayCommand _countOfSitesCommand;
        public RelayCommand CountOfSitesCommand
        {
            // Starts a full read, requesting device info before the site count. It is enabled only
            // with a device and no read in progress.
            get => _countOfSitesCommand ?? (_countOfSitesCommand = new RelayCommand(
                () =>
                {
                    IsReceiving = true;
                    Items = null;
                    CountMeasure = null;
                    Measurements = null;
                    NumMeasurements = 1;
                    TotalMeasurements = 10;
                    //send first the device Info
                    DeviceInfo.InvokeStartSend();
                    //ReSharper disable once IdentifierTypo
                    CountOfSites.InvokeStartSend();
                },
                () => Container != null && !IsReceiving));
        }
        private RelayCommand _importSelectedCommand;

        public RelayCommand ImportSelectedCommand
        {
            // Enabled when at least one site has been read and nothing is being received.
            get => _importSelectedCommand ?? (_importSelectedCommand = new RelayCommand(ImportSelectedExecute,
                () => Items != null && Items.Count > 0 && !IsReceiving));
        }
        /// <summary>
        /// Sums the selections of all sites in parallel; Interlocked.Add keeps concurrent additions
        /// from losing counts.
        /// </summary>
        public int GetCountOfSelected()
        {
            if (Items != null)
            {
                int count = 0;
                Parallel.ForEach(Items, item => Interlocked.Add(ref count, item.GetCountOfSelected()));
                return count;
            }
            else
                return 0;
        }
        /// <summary>
        /// Runs once per import step and looks at the selected measurement at _index. If that
        /// measurement has no values, it is fetched by MeasId, and the reply calls back here with
        /// _index advanced. For example, with three selected measurements lacking data, the calls
        /// fetch positions 0, 1 and 2, and the fourth call, with _index 3, saves. If the item
        /// already has values, or _index is past the end, the import ends and all sites are saved.
        /// </summary>
        private void ImportSelectedExecute()
        {
            if (GetCountOfSelected() == 0)
            {
                MessageBox.Show(Resources.SelectItemsToImport, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                var selectedItems = Measurements.Where(m => m.IsSelected).Select(m => new { m.MeasId, HasData = m.MeasureValues != null }).ToArray();
                if (selectedItems != null && selectedItems.Length > _index)
                {
                    if (!selectedItems[_index].HasData)
                    {
                        // Progress reuses the read counters: the current position against the
                        // number of selected measurements.
                        NumMeasurements = _index;
                        TotalMeasurements = selectedItems.Length;
                        IsReceiving = true;
                        GetMeasurementFromRefCommand c = new GetMeasurementFromRefCommand(selectedItems[_index].MeasId, RepositoryAccess.Repo);
                        c.GetMeasurementChanged += OnMeasurementChanged;
                        c.StartSend += Container.Connector.SendCommand;
                        ConnectToOnConnectionError(c);
                        c.InvokeStartSend();
                    }
                    else
                    {
                        ResetAndUpdate();
                        SaveSelectedMeasurements();
                    }
                }
                else
                {
                    ResetAndUpdate();
                    SaveSelectedMeasurements();
                }
            }
        }
        /// <summary>
        /// Ends any receiving and rewinds the import position. It then re-announces both lists so
        /// bound views pick up changes made in place.
        /// </summary>
        private void ResetAndUpdate()
        {
            if (IsReceiving)
                IsReceiving = false;
            _index = 0;
            RaisePropertyChanged(nameof(Measurements));
            RaisePropertyChanged(nameof(Items));
        }
        /// <summary>
        /// After every site is saved, null customer and site selections go to the management token
        /// and a measurement reload is requested. A start-delete message carrying the container
        /// follows, so deletion on the device comes after the save.
        /// </summary>
        private void SaveSelectedMeasurements()
        {
            foreach (var item in Items)
            {
                item.SaveToDB();
            }
            MessengerInstance.Send<CustomerModel>(null, ViewModelLocator.ManagmentToken);
            MessengerInstance.Send<SiteModel>(null, ViewModelLocator.ManagmentToken);
            MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadMeasurements);
            MessengerInstance.Send(new StartDeleteOnDeviceMessage() { Container = Container });
        }
        /// <summary>
        /// Handles the reply to a fetch by reference. The values are attached to the measurement
        /// with that ID, inside the site matching the reply's site reference, and both searches run
        /// in parallel. A null reply resets the import without saving.
        /// </summary>
        private void OnMeasurementChanged(uint measRef, SavedMeasurement? measurement, List<byte> measureData)
        {
            if (measurement.HasValue)
            {
                SavedMeasurement sm = measurement.Value;
                Parallel.ForEach(Items, item =>
                {
                    if (item.SiteID == sm.SiteRef)
                    {
                        Parallel.ForEach(item.Items, meas =>
                        {
                            if (meas is DataExchangeMeasurement m)
                            {
                                if (m.MeasId == measRef)
                                {
                                    m.AddMeasureData(measureData);
                                }
                                else { }
                            }
                            else
                            {

                            }
                        });
                    }
                });
                // Advancing only on a successful reply; otherwise the import is reset.
                _index++;
                ImportSelectedExecute();
            }
            else
            {
                ResetAndUpdate();
            }
        }

        public RelayCommand SelectAllCommand
        {
            // A new command is created on each read. Select-all marks only sites that hold
            // measurements.
            get => new RelayCommand(() => SelectItems(Items.Where(sites => sites.Items?.Count > 0), true), () => Items != null);
        }

        public RelayCommand DeselectAllCommand
        {
            get => new RelayCommand(() => SelectItems(Items, false), () => Items != null);
        }
        private static void SelectItems(IEnumerable<DataExchangeSite> items, bool selection)
        {
            foreach (var sites in items)
            {
                sites.IsSelected = selection;
            }
        }
    }
}
