/*
 * Imports stored measurements from a connected measuring device into the local database through
 * three request chains, and each chain sends one command, waits for its reply event and sends the
 * next command from that handler. Browsing asks for the site count, each site name by index, the
 * measurement count and then each measurement by index. Importing walks the selected measurements,
 * fetches values for those that lack them, saves every site and then sends a message to start
 * deletion on the device. A multi-measurement request raised by the device status fetches the
 * given number of measurements by index into one site. Replies become DataExchangeMeasurement
 * objects inside tasks started on the UI synchronization context, and each new task waits for the
 * previous task of its kind. NumMeasurements and TotalMeasurements hold both the progress shown
 * and the next index to request, while a disconnect or connection error cancels the pending wait
 * and resets state.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using CommandCommunication.Types;
using DadexModels.Model;
using DadexModels.Model.Commands;
using GalaSoft.MvvmLight.Command;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Database;
using VelvaNix.Interface;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelvaNix.ViewModel.DataExchange
{
    public class DataExchangeFromDeviceViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Pause in milliseconds before each command is sent, so replies that immediately trigger
        /// the next request do not flood the device.
        /// </summary>
        private const int DEFAULT_DELAY = 25;

        /// <summary>
        /// Serializes the per-site measurement searches in the import handler and the reset that
        /// starts a multi-measurement.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Scheduler captured in the constructor, so every reply-processing task runs on the UI
        /// thread and can change the bound collections there. Because
        /// TaskScheduler.FromCurrentSynchronizationContext throws when the current thread has no
        /// synchronization context, the view model must be created on the UI thread.
        /// </summary>
        private readonly TaskScheduler _syncContext;

        /// <summary>
        /// Position in the lazily evaluated list of selected measurements while an import runs;
        /// ResetAndUpdate and the measurement-count reply set it back to 0.
        /// </summary>
        private int _index;

        /// <summary>
        /// Measures the time spent on the current chain so that EstimatedTimeSpan can project the
        /// remaining time; it is set to null after a disconnect or a connection error.
        /// </summary>
        private Stopwatch _stopwatch;
        /// <summary>
        /// Replaced before every wait on a previous processing task. OnDisconnected and
        /// OnConnectionError cancel only the current instance, which makes a blocked Task.Wait
        /// throw OperationCanceledException.
        /// </summary>
        private CancellationTokenSource _source;

        /// <summary>
        /// Most recently started processing task for each reply kind; the next reply of the same
        /// kind waits for it before queuing its own task.
        /// </summary>
        protected Task _importTask;
        protected Task _savedMeasurementWithDataTask;
        protected Task _measureInfoTask;
        protected Task _multiMeasureTask;

        private SiteModel _selectedSite;

        public DataExchangeFromDeviceViewModel()
        {
            Status = "";
            SumUpAutoMeasure = AppSettingsModel.Instance.SumUpAutoMeasure;

            // A LiveMeasurementContainer message switches this view model to that device and
            // resets all state.
            MessengerInstance.Register<LiveMeasurementContainer>(this, container => ConnectToContainer(container));
            // Once deletion on the device has finished, the listed sites no longer match the
            // device and are cleared.
            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteOnDeviceFinished, obj => Items.Clear());

            _syncContext = TaskScheduler.FromCurrentSynchronizationContext();
        }

        public MeasureType MeasureType { get; protected set; }

        public ObservableCollection<SiteModel> AvailableSites { get; private set; }

        public SiteModel SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                // When the selection changes, the site number is looked up in the repository. The
                // first listed site gets the selection only if that number exists there, and gets
                // null otherwise; a null selection is checked as an empty string.
                if (Set(ref _selectedSite, value))
                {
                    var site = Items.FirstOrDefault();
                    if (site != null)
                    {
                        site.Site = RepositoryAccess.Repo.DoesSiteNrExist(_selectedSite?.SiteNo ?? string.Empty) ? _selectedSite : null;
                    }
                }
            }
        }

        public bool IsUsb => Container?.Device.ConnectionType == ConnectionType.USB;

        private LiveMeasurementContainer _container;
        public LiveMeasurementContainer Container
        {
            get => _container;
            set
            {
                // The Disconnected handler is moved from the old device to the new one. Without
                // the reference check, assigning the same container again would unsubscribe it
                // while Set reports no change, and the handler would not be added back.
                if (_container != null && !ReferenceEquals(_container, value))
                {
                    _container.Device.Disconnected -= OnDisconnected;
                }
                if (Set(ref _container, value))
                {
                    if (_container != null)
                    {
                        _container.Device.Disconnected += OnDisconnected;
                    }
                }
            }
        }

        private ObservableCollection<DataExchangeSite> _items = new ObservableCollection<DataExchangeSite>();
        public ObservableCollection<DataExchangeSite> Items
        {
            get => _items;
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
            // Created on first read, so assigning null (as ConnectToContainer and
            // CountOfSitesCommand do) only empties the list.
            get => _measurements ?? (_measurements = new List<DataExchangeMeasurement>());
            set => Set(ref _measurements, value);
        }

        private string _status;
        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        private bool _sumUpAutoMeasure;
        public bool SumUpAutoMeasure
        {
            get => _sumUpAutoMeasure;
            set
            {
                // The value is stored in application settings, and the listed sites either merge
                // their measurements into automatic measures or split them apart again.
                if(Set(ref _sumUpAutoMeasure, value))
                {
                    AppSettingsModel.Instance.SumUpAutoMeasure = _sumUpAutoMeasure;
                    if (_sumUpAutoMeasure)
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

        private bool _isReceiving = false;
        public bool IsReceiving
        {
            get => _isReceiving;
            set
            {
                if (Set(ref _isReceiving, value))
                {
                    // While a chain runs, the container's control timer is stopped and the
                    // connector's queue is emptied, so only the chain's own commands reach the
                    // device. This branch reads Container.ControlTimer without a null check, so a
                    // container must be set before IsReceiving becomes true.
                    if (_isReceiving)
                    {
                        if (Container.ControlTimer != null)
                        {
                            Container.ControlTimer.Stop();
                            Container.Connector.DequeueAll();
                        }
                        Status = Resources.WaitingForData;
                    }
                    else
                    {
                        // When a chain ends, the timer restarts, auto-measure grouping and
                        // continuous-measure checks run on the UI thread, and the two commands
                        // re-evaluate CanExecute because both depend on IsReceiving.
                        if (Container?.ControlTimer != null)
                        {
                            Container.ControlTimer.Start();
                        }
                        if (SumUpAutoMeasure)
                        {
                            GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() => DetectAutoMeasure());
                        }
                        Status = "";
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() => CheckContinuousMeasurements());
                    }
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CountOfSitesCommand.RaiseCanExecuteChanged();
                        ImportSelectedCommand.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        /// <summary>
        /// Resets receiving, multi-measurement and counter state, then attaches to the new
        /// container, which may be null after a disconnect. The MultiMeasurementRequested handler
        /// is removed before it is added, so connecting the same container twice never subscribes
        /// it twice.
        /// </summary>
        private void ConnectToContainer(LiveMeasurementContainer container)
        {
            Status = "";
            IsReceiving = false;

            _multiMeasurementActive = false;
            MeasureType = MeasureType.Normal;
            RaisePropertyChanged("MeasureType");

            if (Container != null)
            {
                Container.DeviceStatus.MultiMeasurementRequested -= OnMultiMeasurementRequested;
            }
            Container = container;

            if (Container != null)
            {
                Container.DeviceStatus.MultiMeasurementRequested -= OnMultiMeasurementRequested;
                Container.DeviceStatus.MultiMeasurementRequested += OnMultiMeasurementRequested;
            }

            Items.Clear();

            // Setting both lazy commands to null makes their getters build fresh commands against
            // the new container on next use.
            CountMeasure = null;
            Measurements = null;

            NumMeasurements = 0;
            TotalMeasurements = 0;

            CountOfSites = null;

            CountOfSitesCommand.RaiseCanExecuteChanged();
            ImportSelectedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requests the name of the site whose index equals the current count of listed sites; each
        /// name reply adds a site and calls this method again. For example, with 3 sites, indexes
        /// 0, 1 and 2 are requested, and the fourth call moves on to the measurement count.
        /// NumMeasurements shows site progress here.
        /// </summary>
        private async void CheckGetNameOfSitesOrCountOfMeasure()
        {
            if (Items.Count < CountOfSites.CountOfSites)
            {
                NumMeasurements = Items.Count;

                var cmd = new GetNameOfSiteCommand((uint)Items.Count, RepositoryAccess.Repo);
                cmd.NameOfSiteChanged += OnNameOfSiteChanged;
                cmd.SendCommand += Container.Connector.OnSendCommand;
                ConnectToOnConnectionError(cmd);

                // Wait some time for next command to avoid massive speed
                await Task.Delay(DEFAULT_DELAY);

                cmd.SendCommandInvoke();
            }
            else
            {
                // Wait some time for next command to avoid massive speed
                await Task.Delay(DEFAULT_DELAY);

                // The CountMeasure getter creates the command on first use and sets
                // NumMeasurements to 1, so the measurement loop starts at index 0.
                CountMeasure.SendCommandInvoke();
            }
        }

        /// <summary>
        /// Requests the measurement at index NumMeasurements - 1, and each reply handler increments
        /// NumMeasurements and calls back here. For example, with 2 measurements, indexes 0 and 1
        /// are requested, and at NumMeasurements 3 receiving stops; with 0 measurements it stops at
        /// once.
        /// </summary>
        protected async void CheckGetMeasurements()
        {
            if (NumMeasurements <= CountMeasure.CountOfMeasurements)
            {
                DadexModelCommand measCount = null;
                // Devices that support data storage first return only measurement info, and the
                // values are fetched later by reference during import. Other devices return the
                // full measurement with its data.
                if (Container.DeviceInfo.DeviceInfo.DadexVersion.IsDatastorageSupported)
                {
                    measCount = new GetMeasurementInfoCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                    (measCount as GetMeasurementInfoCommand).MeasurementInfoChanged += OnMeasurementInfoChanged;
                }
                else
                {
                    measCount = new GetMeasurementCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                    (measCount as GetMeasurementCommand).MeasurementChanged += OnMeasurementChanged;
                }
                measCount.SendCommand += Container.Connector.OnSendCommand;
                ConnectToOnConnectionError(measCount);

                // Wait some time for next command to avoid massive speed
                await Task.Delay(DEFAULT_DELAY);
                measCount.SendCommandInvoke();

                measCount = null;
            }
            else
            {
                IsReceiving = false;
                _stopwatch.Stop();
            }
        }

        private IResourceLoader<Controls> GetControlLoader()
        {
            // Uses the control definitions of the container's measurement control when it has
            // them, and otherwise falls back to the control loader of the container's resources.
            return ((IResourceLoader<Controls>)Container?.MeasurementControl.Controls ?? Container.GetResources().ControlLoader);
        }

        private DadexModels.Model.Commands.GetCountOfSitesCommand _countOfSites;
        public DadexModels.Model.Commands.GetCountOfSitesCommand CountOfSites
        {
            get
            {
                // Built lazily only while a container is connected, and null otherwise;
                // CountOfSitesCommand can execute only with a container, so its call always finds
                // a command.
                if (_countOfSites == null && Container != null)
                {
                    _countOfSites = new DadexModels.Model.Commands.GetCountOfSitesCommand(RepositoryAccess.Repo);
                    _countOfSites.CountOfSitesChanged += OnCountOfSitesChanged;
                    _countOfSites.SendCommand += Container.Connector.OnSendCommand;
                    ConnectToOnConnectionError(_countOfSites);
                }
                return _countOfSites;
            }
            set => Set(ref _countOfSites, value);
        }

        private GetCountOfMeasurementsCommand _countMeasure;
        public GetCountOfMeasurementsCommand CountMeasure
        {
            get
            {
                if (_countMeasure == null && Container != null)
                {
                    // Sets the counter to 1 before the first request, because CheckGetMeasurements
                    // asks for index NumMeasurements - 1.
                    NumMeasurements = 1;

                    _countMeasure = new GetCountOfMeasurementsCommand(RepositoryAccess.Repo);
                    _countMeasure.CountOfMeasurementsChanged += OnCountOfMeasureChanged;
                    _countMeasure.SendCommand += Container.Connector.OnSendCommand;
                    ConnectToOnConnectionError(_countMeasure);
                }
                return _countMeasure;
            }
            set => Set(ref _countMeasure, value);
        }

        /// <summary>
        /// Every command built here routes device errors to OnConnectionError, which stops the
        /// chain.
        /// </summary>
        private void ConnectToOnConnectionError(DadexDataModel ddm)
        {
            ddm.ErrorOccurred += OnConnectionError;
        }

        private void DetectAutoMeasure()
        {
            foreach (var site in Items)
            {
                site.DetectAutoMeasure();
            }
        }

        private void DissolveAutoMeasure()
        {
            foreach (var site in Items)
            {
                site.DissolveAutoMeasure();
            }
        }

        private void CheckContinuousMeasurements()
        {
            foreach (var site in Items)
            {
                site.CheckContinuousMeasure();
            }
        }

        /// <summary>
        /// Attaches the reply's values to the measurement whose id equals the reference it was
        /// requested with. A true result tells the caller that the match was found.
        /// </summary>
        private static bool CheckForMeasReference(uint measRef, List<byte> measureData, DataExchangeMeasurement dem)
        {
            if (dem.MeasId == measRef)
            {
                dem.AddMeasureData(measureData);
                return true;
            }
            return false;
        }

        private bool _multiMeasurementActive = false;
        /// <summary>
        /// Requests one measurement of a multi-measurement by index; its reply goes to the overload
        /// of OnMeasurementChanged that takes the command itself.
        /// </summary>
        protected async void StartMultiMeasurement(uint index)
        {
            var multiMeasurement = new GetMultiMeasurementByIndexCommand(index, RepositoryAccess.Repo);

            multiMeasurement.MeasurementChanged += OnMeasurementChanged;

            multiMeasurement.SendCommand += Container.Connector.OnSendCommand;
            ConnectToOnConnectionError(multiMeasurement);

            // Wait some time for next command to avoid massive speed
            await Task.Delay(DEFAULT_DELAY);

            multiMeasurement.SendCommandInvoke();

            multiMeasurement = null;
        }

        /// <summary>
        /// NumMeasurements already counts the received replies and serves as the next index. For
        /// example, with a count of 3, indexes 0, 1 and 2 are requested, and after the third reply
        /// 3 is not below 3, so the run ends.
        /// </summary>
        protected void ContinueMultiMeasurement()
        {
            if (NumMeasurements < TotalMeasurements)
            {
                StartMultiMeasurement((uint)NumMeasurements);
            }
            else
            {
                IsReceiving = false;
                _multiMeasurementActive = false;
            }
        }

        protected static bool IsNotTaskCompleted(Task task)
        {
            return task != null && !task.IsCompleted;
        }

        /// <summary>
        /// Blocks the calling thread until the earlier task finishes, so replies are processed in
        /// arrival order. Cancelling the token throws OperationCanceledException, and a null or
        /// finished task does not wait.
        /// </summary>
        protected static void WaitForTaskCompletion(Task task, CancellationToken token)
        {
            if (IsNotTaskCompleted(task))
                task.Wait(token);
        }

        private static void SelectItems(IEnumerable<DataExchangeSite> items, bool selection)
        {
            foreach (var site in items)
            {
                site.IsSelected = selection;
            }
        }

        /// <summary>
        /// Sites are saved on a thread pool thread from a snapshot of the list. Then other views
        /// are told to reload, the status is set on the UI thread, deletion on the device is
        /// requested and the list is cleared through CancelCommand.
        /// </summary>
        protected virtual async Task SaveSelectedMeasurementsAsync()
        {
            Status = Resources.Saving;

            await Task.Run(() =>
            {
                foreach (var site in Items.ToList())
                {
                    site.SaveToDB();
                }
            });

            MessengerInstance.Send<CustomerModel>(null, ViewModelLocator.ManagmentToken);
            MessengerInstance.Send<SiteModel>(null, ViewModelLocator.ManagmentToken);
            MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadMeasurements);

            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Status = Resources.DataImported;

                MessengerInstance.Send(new StartDeleteOnDeviceMessage() { Container = Container });

                CancelCommand?.Execute(null);
            });
        }

        /// <summary>
        /// Continues the numbering of the last repository site whose name contains the default site
        /// text, parsing the part after its last '#'. For example, a last match ending in "#4"
        /// yields the same text ending in "#5". When no site matches or parsing fails, the result
        /// is numbered #1.
        /// </summary>
        private string GetDefaultSiteName()
        {
            var sites = RepositoryAccess.Repo.GetAllObjects<SiteModel>(false);
            if (sites.Any())
            {
                var defaultSite = sites.LastOrDefault(s => s.SiteName != null && s.SiteName.Contains(Resources.txtDefault + " " + Resources.Site));
                if (defaultSite != null)
                {
                    int intcount;
                    if (int.TryParse(defaultSite.SiteName.Split('#')?.LastOrDefault(), out intcount)) //TryParse method, which won't throw an exception
                    {
                        return string.Format("{0} {1} #{2}", Resources.txtDefault, Resources.Site, intcount + 1);
                    }
                }
            }
            return Resources.txtDefault + " " + Resources.Site + " #1";
        }

        /// <summary>
        /// Adds up the selected entries of every site on a thread pool thread; a null list counts
        /// as 0.
        /// </summary>
        public Task<int> GetCountOfSelected()
        {
            return Task.Run(() =>
            {
                if (Items != null)
                {
                    var allSites = 0;
                    foreach (var site in Items)
                    {
                        allSites += site.GetCountOfSelected();
                    }
                    return allSites;
                }
                else
                    return 0;
            });
        }

        /// <summary>
        /// Takes the earliest measurement of the first site whose device program is 1, and
        /// otherwise the earliest measurement of any program. When no site or no measurement
        /// exists, the result is null.
        /// </summary>
        protected virtual MeasurementDate GetMeasureDate()
        {
            var measurements = Items.FirstOrDefault()?.Items;
            if (measurements != null)
            {
                var autoMeasure = measurements.Where(s => s is DataExchangeMeasurement).Cast<DataExchangeMeasurement>().OrderBy(item => item.Date).FirstOrDefault(item => item.MessInfo.MeasureInfoFromDevice.MeasureProgram == 1);
                if (autoMeasure != null)
                    return new DadexDate(RepositoryAccess.Repo) { Date = autoMeasure.Date };

                var measure = measurements.Where(s => s is DataExchangeMeasurement).Cast<DataExchangeMeasurement>().OrderBy(item => item.Date).FirstOrDefault();
                if (measure != null)
                    return new DadexDate(RepositoryAccess.Repo) { Date = measure.Date };
            }
            return null;
        }

        /// <summary>
        /// Waits for the last reference import to finish before the counters are reset. Property
        /// change notifications are raised on the UI thread, either directly or through the
        /// dispatcher.
        /// </summary>
        private void ResetAndUpdate()
        {
            _source = new CancellationTokenSource();
            WaitForTaskCompletion(_importTask, _source.Token);

            _stopwatch.Stop();
            if (IsReceiving)
                IsReceiving = false;

            _index = 0;

            if (GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.CheckAccess())
            {
                RaisePropertyChanged("Measurements");
                RaisePropertyChanged("Items");
            }
            else
            {
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    RaisePropertyChanged("Measurements");
                    RaisePropertyChanged("Items");
                });
            }
        }

        /// <summary>
        /// _index walks the selected measurements in order. The query is lazy and is evaluated
        /// again on every call, so values attached by earlier replies are seen. A selected
        /// measurement without values is fetched by reference, and its reply advances _index and
        /// calls this method again. One that already has values is passed over, and reaching the
        /// end of the list resets and saves.
        /// </summary>
        private async Task DoImport()
        {
            var measRef = Measurements
            .Where(m => m.IsSelected)
            .Select(m => new { MeasId = m.MeasId, HasData = m.MeasureValues != null });

            // Passes over leading selected measurements that already hold values. For example, if
            // 3 are selected and only the first has data, _index becomes 1, NumMeasurements 2 and
            // TotalMeasurements 3.
            while (measRef.Count() > _index && measRef.ElementAt(_index).HasData)
                _index++;

            if (measRef.Count() > _index)
            {
                if (!measRef.ElementAt(_index).HasData)
                {
                    IsReceiving = true;

                    NumMeasurements = _index + 1;
                    TotalMeasurements = measRef.Count();

                    // The command is built and sent on a thread pool thread, and its reply
                    // continues the chain in OnMeasurementChanged with the reference.
                    await Task.Run(async () =>
                    {
                        var cmd = new GetMeasurementFromRefCommand(measRef.ElementAt(_index).MeasId, RepositoryAccess.Repo);
                        cmd.MeasurementChanged += OnMeasurementChanged;
                        cmd.SendCommand += Container.Connector.OnSendCommand;
                        ConnectToOnConnectionError(cmd);

                        await Task.Delay(DEFAULT_DELAY);

                        cmd.SendCommandInvoke();
                    });
                }
                else
                {
                    ResetAndUpdate();
                    await SaveSelectedMeasurementsAsync();
                }
            }
            else
            {
                ResetAndUpdate();
                await SaveSelectedMeasurementsAsync();
            }
        }

        /// <summary>
        /// Divides the elapsed time by the replies so far and multiplies by the replies still
        /// expected. For example, 10 s after 2 of 6 gives 5 s × 4 = 20 s. When NumMeasurements is
        /// 0, the division throws and zero is returned.
        /// </summary>
        private TimeSpan EstimatedTimeSpan(TimeSpan elapsed)
        {
            try
            {
                return TimeSpan.FromTicks(elapsed.Ticks / NumMeasurements * (TotalMeasurements - NumMeasurements));
            }
            catch
            {
                return TimeSpan.FromTicks(0);
            }
        }

        /// <summary>
        /// Cancels any blocked wait, drops the timing and detaches from the device, which also
        /// clears all listed data.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            _source?.Cancel();

            if (_stopwatch?.IsRunning ?? false)
            {
                _stopwatch.Stop();
                _stopwatch = null;
            }
            ConnectToContainer(null);
        }

        private void OnNameOfSiteChanged(GetNameOfSiteCommand noc)
        {
            // The site is added synchronously on the UI thread, so the next call sees the new
            // count and requests the next index.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Items.Add(new DataExchangeSite(noc));

                ImportSelectedCommand.RaiseCanExecuteChanged();
            });

            CheckGetNameOfSitesOrCountOfMeasure();
        }

        private void OnCountOfSitesChanged(GetCountOfSitesCommand countOfSites)
        {
            // The site count serves as the progress total while the names are fetched; it is
            // replaced by the measurement count later.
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

        private void OnCountOfMeasureChanged(GetCountOfMeasurementsCommand countOfMeasure)
        {
            // Timing starts here, so estimates cover only the measurement loop. _index is reset
            // after the first request so that a later import starts from the beginning.
            _stopwatch = Stopwatch.StartNew();
            TotalMeasurements = countOfMeasure.CountOfMeasurements;
            CheckGetMeasurements();
            _index = 0;
        }

        protected virtual async void OnMeasurementInfoChanged(SavedMeasurementInfo? measureInfo)
        {
            // With info present, a task on the UI scheduler creates the measurement and adds it to
            // the first site with the same site id and to Measurements, but only if it is valid.
            // The counter then advances to the next index.
            Status = string.Format(Resources.About_mmss_left, EstimatedTimeSpan(_stopwatch.Elapsed));

            if (measureInfo is SavedMeasurementInfo smi)
            {
                _source = new CancellationTokenSource();
                WaitForTaskCompletion(_measureInfoTask, _source.Token);

                _measureInfoTask = new Task(() =>
                {
                    var dem = new DataExchangeMeasurement(smi, Container.DeviceInfo, GetControlLoader());
                    if (dem.IsMeasurementOK)
                    {
                        foreach (var site in Items.ToList())
                        {
                            if (site.SiteID == dem.SiteID)
                            {
                                site.AddItem(dem);
                                break;
                            }
                        }
                        Measurements.Add(dem);
                    }
                });

                _measureInfoTask.Start(_syncContext);

                NumMeasurements++;
                CheckGetMeasurements();
            }
            else
            {
                // Without info for this index, the full measurement is fetched instead. The next
                // DoImport passes over measurements that already have values, and
                // ResetAndUpdate then sets _index back to 0.
                _index = 0;

                var cmd = new GetMeasurementCommand(NumMeasurements - 1, RepositoryAccess.Repo);
                cmd.MeasurementChanged += OnMeasurementChanged;
                cmd.SendCommand += Container.Connector.OnSendCommand;
                ConnectToOnConnectionError(cmd);

                // Wait some time for next command to avoid massive speed
                await Task.Delay(DEFAULT_DELAY);

                cmd.SendCommandInvoke();
            }
        }

        /// <summary>
        /// Handles a full measurement with its values. A valid measurement whose site id matches no
        /// listed site goes into a new site named "Unassigned" that carries that id.
        /// </summary>
        protected virtual void OnMeasurementChanged(SavedMeasurement measurement, List<byte> measureData)
        {
            Status = string.Format(Resources.About_mmss_left, EstimatedTimeSpan(_stopwatch.Elapsed));

            _source = new CancellationTokenSource();
            WaitForTaskCompletion(_savedMeasurementWithDataTask, _source.Token);

            _savedMeasurementWithDataTask = new Task(() =>
            {
                var dem = new DataExchangeMeasurement(measurement, Container.DeviceInfo, GetControlLoader());
                dem.AddMeasureData(measureData);
                if (dem.IsMeasurementOK)
                {
                    var site = Items.FirstOrDefault(i => i.SiteID == dem.SiteID);
                    if (site == null)
                    {
                        var itm = new DataExchangeSite(new GetNameOfSiteCommand(dem.SiteID, RepositoryAccess.Repo) { SiteID = dem.SiteID, NameOfSite = "Unassigned" });
                        itm.AddItem(dem);
                        Items.Add(itm);
                    }
                    else
                    {
                        site.AddItem(dem);
                    }
                    Measurements.Add(dem);
                }
            });

            _savedMeasurementWithDataTask.Start(_syncContext);

            NumMeasurements++;
            CheckGetMeasurements();
        }

        /// <summary>
        /// The import reply is matched by reference within the sites whose id equals the
        /// measurement's site reference, including the child measurements of automatic measures.
        /// Each return leaves only the current parallel iteration. With no measurement in the
        /// reply, nothing is attached, but _index still advances, so the import moves on.
        /// </summary>
        private void OnMeasurementChanged(uint measRef, SavedMeasurement? measurement, List<byte> measureData)
        {
            Status = string.Format(Resources.About_mmss_left, EstimatedTimeSpan(_stopwatch.Elapsed));
            if(measurement is SavedMeasurement sm)
            {
                _source = new CancellationTokenSource();
                WaitForTaskCompletion(_importTask, _source.Token);

                _importTask = new Task(() =>
                {
                    Parallel.ForEach(Items, item =>
                    {
                        if(item.SiteID == sm.SiteRef)
                        {
                            lock (_locker)
                            {
                                Parallel.ForEach(item.Items, meas =>
                                {
                                    if (meas is DataExchangeMeasurement dem)
                                    {
                                        // It is a Dadex4win DataExchangeMeasurement object
                                        if (dem is DataExchangeAutomatikMeasure dam)
                                        {
                                           foreach(DataExchangeMeasurement msr in dam.Items)
                                            {
                                                if (CheckForMeasReference(measRef, measureData, msr))
                                                {
                                                    return;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (CheckForMeasReference(measRef, measureData, dem))
                                            {
                                                return;
                                            }
                                        }
                                    }
                                });
                            }
                        }
                    });
                });

                _importTask.Start(_syncContext);
            }

            _index++;
            DoImport();
        }


        /// <summary>
        /// Replies whose error message contains "Wrong command!" are ignored, and the chain keeps
        /// running. Any other error stops timing, cancels the pending wait, ends receiving and
        /// multi-measurement mode, and informs the user.
        /// </summary>
        private void OnConnectionError(Exception ex)
        {
            if (ex.Message.Contains("Wrong command!"))
                return;

            if (_stopwatch?.IsRunning ?? false)
            {
                _stopwatch.Stop();
                _stopwatch = null;
            }

            _source?.Cancel();
            _multiMeasurementActive = false;
            IsReceiving = false;
            MessageBox.Show(Resources.NoAnswerFromDevice, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// While a run is active, further requests are ignored. A SingleStart measure type is kept,
        /// and any other type becomes MultiMeasurement. The count is broadcast under the
        /// "MultiMeasurementRequest" token, and then index 0 is requested.
        /// </summary>
        protected virtual void OnMultiMeasurementRequested(uint count)
        {
            if (!_multiMeasurementActive)
            {
                _multiMeasurementActive = true;

                AvailableSites = new ObservableCollection<SiteModel>(RepositoryAccess.Repo.GetAllObjects<SiteModel>(false));
                RaisePropertyChanged("AvailableSites");

                if (MeasureType != MeasureType.SingleStart)
                {
                    MeasureType = MeasureType.MultiMeasurement;
                    RaisePropertyChanged("MeasureType");
                }

                MessengerInstance.Send(count.ToString(), "MultiMeasurementRequest");

                lock (_locker)
                {
                    _stopwatch = Stopwatch.StartNew();

                    IsReceiving = true;
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(() => Items.Clear());

                    NumMeasurements = 0;
                    TotalMeasurements = (int)count;

                    StartMultiMeasurement((uint)NumMeasurements);
                }
            }
        }

        /// <summary>
        /// A reply that arrives after the device has detached only ends receiving.
        /// </summary>
        protected virtual void OnMeasurementChanged(GetMultiMeasurementByIndexCommand multiMeasurement)
        {
            if (_container == null)
            {
                IsReceiving = false;
                return;
            }

            Status = string.Format(Resources.About_mmss_left, EstimatedTimeSpan(_stopwatch.Elapsed));

            _source = new CancellationTokenSource();
            WaitForTaskCompletion(_multiMeasureTask, _source.Token);

            _multiMeasureTask = new Task(() =>
            {
                // Measurements with program 11 become soot measurements dated from GetMeasureDate,
                // and every other program becomes a plain measurement. All of them go into the
                // first listed site.
                var dem = multiMeasurement.MCI.MeasureProgram switch
                {
                    11 => new DataExchangeSootMeasurement(multiMeasurement, Container.DeviceInfo, GetControlLoader()) { MeasurementDate = GetMeasureDate() },
                    _ => new DataExchangeMeasurement(multiMeasurement, Container.DeviceInfo, GetControlLoader()),
                };
                if (Items.Count > 0)
                {
                    Items.FirstOrDefault().AddItem(dem);
                }
                else
                {
                    // The first measurement creates a site with the repository's next site number
                    // and a default name, adds it to AvailableSites and selects it. Items is still
                    // empty when SelectedSite is set, so the setter assigns no site at that point.
                    var siteNr = RepositoryAccess.Repo.GetNextSiteNr();
                    var siteName = GetDefaultSiteName();
                    var siteToAdd = new DataExchangeSite(string.Format("{0}\n{1}\n\n", siteNr, siteName));
                    AvailableSites.Add(new SiteModel() { SiteNo = string.Format("{0}", siteNr), SiteName = siteName });
                    SelectedSite = AvailableSites.Last();

                    siteToAdd.AddItem(dem);
                    Items.Add(siteToAdd);
                }
            });

            _multiMeasureTask.Start(_syncContext);

            NumMeasurements++;

            // The counter is incremented before ContinueMultiMeasurement so that it both shows
            // progress and names the next index.
            ContinueMultiMeasurement();
        }

        public RelayCommand CountOfSitesCommand
        {
            get
            {
                // Runs only with a device connected and no chain running. It clears previous
                // results and resets the lazy measurement-count command before starting the chain
                // with the site count request.
                return _countOfSitesCommand ?? (_countOfSitesCommand = new RelayCommand(() =>
                {
                    IsReceiving = true;

                    // Indicates the new query of count of sites
                    Items.Clear();
                    CountMeasure = null;
                    Measurements = null;

                    NumMeasurements = 0;
                    TotalMeasurements = 0;

                    // Retrieve the new Count of sites
                    CountOfSites.SendCommandInvoke();
                },
                () => Container != null && !IsReceiving));
            }
        }

        private RelayCommand _countOfSitesCommand;

        public RelayCommand ImportSelectedCommand
        {
            get
            {
                // Aborts with a message when nothing is selected; otherwise it starts timing and
                // the reference import.
                return _importSelectedCommand ?? (_importSelectedCommand = new RelayCommand(async () =>
                {
                    if (await GetCountOfSelected() == 0)
                    {
                        MessageBox.Show(Resources.SelectItemsToImport, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    _stopwatch = Stopwatch.StartNew();

                    DoImport();
                },
                () => Items != null && Items.Count > 0 && !IsReceiving));
            }
        }

        private RelayCommand _importSelectedCommand;

        /// <summary>
        /// A new command is created on each read. It resets counters, multi-measurement state and
        /// measure type, and clears the listed sites.
        /// </summary>
        public RelayCommand CancelCommand { get { return new RelayCommand(() => { NumMeasurements = 0; TotalMeasurements = 0; _multiMeasurementActive = false; MeasureType = MeasureType.Normal; RaisePropertyChanged("MeasureType"); Items.Clear(); }); } }

        /// <summary>
        /// Select all marks only the sites that hold at least one entry, while deselect all clears
        /// every site.
        /// </summary>
        public RelayCommand SelectAllCommand { get { return new RelayCommand(() => SelectItems(Items.Where(sites => sites.Items?.Count > 0), true), () => Items != null); } }
        public RelayCommand DeselectAllCommand { get { return new RelayCommand(() => SelectItems(Items, false), () => Items != null); } }
    }
}
