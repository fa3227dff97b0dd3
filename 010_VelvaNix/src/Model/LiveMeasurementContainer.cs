/*
 * Runs a live measurement session against a connected device. ConnectToDevice chains the
 * sub-models through events: device info feeds device status, which feeds program IDs, then
 * program strings, then measurement IDs, the directory writer and measure values, while every
 * command they issue goes out through the shared Connector. MeasureStatus tracks the session and
 * is moved by the user's StartStop and by the program number the device reports. A one-second
 * control timer polls the device, and a log timer aligned to second boundaries reads values that
 * are saved under the blob ID of the current MeasurementDate. DisconnectFromDevice tears
 * everything down and returns the status to Unknown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using CommandCommunication;
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using SELROVIA.Tools.Helpers;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Properties;
using VelvaNix.ViewModel;

namespace VelvaNix.Model
{
    /// <summary>
    /// Live counterpart of MeasurementContainer, bound to one device.
    /// </summary>
    public class LiveMeasurementContainer : MeasurementContainer
    {
        #region Variables and Properties
        /// <summary>
        /// Time of the previous log tick, which CheckTimer uses to detect a late tick.
        /// </summary>
        private DateTime _previousTimeStamp;
        /// <summary>
        /// Log period. StartLogTimer sets it and CheckTimer reads it.
        /// </summary>
        private TimeSpan _interval;
        /// <summary>
        /// Log timer created by StartLogTimer and disposed by StopLogTimer; null while no log is
        /// running.
        /// </summary>
        private Timer _logTimer;
        /// <summary>
        /// One-second poll timer. It is created on the first measure values and disposed in
        /// DisconnectFromDevice.
        /// </summary>
        public System.Timers.Timer ControlTimer { get; private set; }
        private DeviceStatusModel _deviceStatus;
        private MeasureProgramIDs _measureProgramIDs;
        private MeasureProgramStrings _measureProgramStrings;
        private DeviceConnector _connector;
        /// <summary>
        /// Taken only by DisconnectFromDevice.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Unknown means not connected. ConnectToDevice runs only from this state.
        /// </summary>
        private Status _measureStatus = Status.Unknown;
        #endregion

        #region Events & Delegates
        public event Action<Status> MeasureStatusChanged;
        public event Action<TimeSpan> CounterFinished;
        #endregion

        #region Init
        /// <summary>
        /// Subscribes to the Disconnected event of the device that the lazily built Connector
        /// wraps.
        /// </summary>
        public LiveMeasurementContainer(ISelectedControlRepository repo, IMRUDeviceModel device)
            : base(repo)
        {
            Device = device;
            Connector.Device.Disconnected += OnDisconnected;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Side effects run only when Set reports a real change, so assigning the current status
        /// again neither touches the device state nor raises MeasureStatusChanged.
        /// </summary>
        public Status MeasureStatus
        {
            get => _measureStatus;
            set
            {
                if (Set(ref _measureStatus, value))
                {
                    switch (_measureStatus)
                    {
                        case Status.Starting:
                            // A selected measure id of 7 marks the device as purging, matching
                            // program 7 in OnMeasureInfoChanged. Any other id marks it as
                            // measuring.
                            Device.DeviceState = ((MessInfoModel) MeasureControl).SelectedMeasureId == 7 ? DeviceState.PurgingStarted : DeviceState.MeasurementStarted;
                            break;
                        case Status.Stopping:
                            Device.DeviceState = DeviceState.MeasurementStopped;
                            break;
                    }
                    MeasureStatusChanged?.Invoke(_measureStatus);
                }
            }
        }
        /// <summary>
        /// Created lazily on first read. After DisconnectFromDevice sets it to null, the next read
        /// builds a fresh instance.
        /// </summary>
        public DeviceStatusModel DeviceStatus
        {
            get => _deviceStatus ?? (_deviceStatus = new DeviceStatusModel(Repo));
            set => Set(ref _deviceStatus, value);
        }
        /// <summary>
        /// Lazy like DeviceStatus. DisconnectFromDevice clears the backing field directly because
        /// this property has no setter.
        /// </summary>
        public MeasureProgramIDs MeasureProgramIDs
        {
            get => _measureProgramIDs ?? (_measureProgramIDs = new MeasureProgramIDs(Repo));
        }
        public MeasureProgramStrings MeasureProgramStrings
        {
            get => _measureProgramStrings ?? (_measureProgramStrings = new MeasureProgramStrings(Repo));
        }

        /// <summary>
        /// Built lazily around Device. After Connector is set to null, the next access creates a
        /// new connector for the same device.
        /// </summary>
        public DeviceConnector Connector
        {
            get => _connector ?? (_connector = new DeviceConnector(Device, new MyDispatcherHelper()));
            set => Set(ref _connector, value);
        }
        /// <summary>
        /// Reports None while there is no connector device.
        /// </summary>
        public override ConnectionType ConnectionType => Connector?.Device != null ? Connector.Device.ConnectionType : ConnectionType.None;
        public override string ConnectionDescription => $"{ConnectionType}";
        #endregion

        #region Overrides
        /// <summary>
        /// Token the base class uses for the graph init message. InitialSave sends on the same
        /// token.
        /// </summary>
        protected override string GetInitGraphToken() => "InitLiveSelectedValuesGraph";
        protected override void ConnectToDevice()
        {
            // Guards against wiring the event chain twice. After a successful call the status is
            // Stopping, so only a disconnect, which resets it to Unknown, allows another
            // connection.
            if (MeasureStatus != Status.Unknown) return;


            // Clears controls left from a previous connection, so later lookups fall back to the
            // resource control loader until OnControlsChanged supplies new ones.
            MeasurementControl.Controls = null;
            IsBusy = true;
            SetupDeviceInfo();
            SetupDeviceStatus();
            SetupMeasureProgramIds();
            SetupMeasureProgramStrings();
            SetupMeasurementIds();
            SetupDirectoryWriter();
            SetupMeasureControl();

            // Moves out of Unknown, which also marks the device state as MeasurementStopped
            // through the MeasureStatus setter.
            MeasureStatus = Status.Stopping;
        }

        private void SetupMeasureControl()
        {
            // Measure values and the measure control send through the connector. Measure info
            // changes drive both this container's status logic and the measure values.
            MeasureValues.SendCommand += Connector.OnSendCommand;
            MeasureControl.SendCommand += Connector.OnSendCommand;
            MeasureControl.MeasureInfoChanged += OnMeasureInfoChanged;
            MeasureControl.MeasureInfoChanged += MeasureValues.OnMeasureInfoChanged;
        }

        private void SetupDirectoryWriter()
        {
            // Written IDs from the directory writer feed the measure values.
            DirectoryWriter.SendCommand += Connector.OnSendCommand;
            DirectoryWriter.WrittenIDsChanged += MeasureValues.OnWrittenIDsChangedWithInvoke;
        }

        private void SetupMeasurementIds()
        {
            // Once measurement IDs arrive, the directory writer is told.
            MeasurementIDs.SendCommand += Connector.OnSendCommand;
            MeasurementIDs.MeasurementIDsChanged += DirectoryWriter.OnMeasurementIDsChanged;
        }

        private void SetupMeasureProgramStrings()
        {
            // Loaded program strings feed measurement IDs and signal DeviceStatus that
            // initialisation is finished. Control changes go to OnControlsChanged.
            MeasureProgramStrings.SendCommand += Connector.OnSendCommand;
            MeasureProgramStrings.MeasureProgramStringsChanged += MeasurementIDs.OnMeasureValuesChanged;
            MeasureProgramStrings.ControlsChanged += OnControlsChanged;
            MeasureProgramStrings.MeasureProgramStringsChanged += DeviceStatus.OnInitFinished;
        }

        private void SetupMeasureProgramIds()
        {
            // Program IDs feed the string loader and OnMeasureIdsChanged. That handler removes
            // both subscriptions after the first notification.
            MeasureProgramIDs.SendCommand += Connector.OnSendCommand;
            MeasureProgramIDs.MeasureProgramIDsChanged += MeasureProgramStrings.OnMeasureProgramsIdsChanged;
            MeasureProgramIDs.MeasureProgramIDsChanged += OnMeasureIdsChanged;
        }

        private void SetupDeviceStatus()
        {
            DeviceStatus.SendCommand += Connector.OnSendCommand;

            // Program list changes from the device status trigger loading of the program IDs.
            DeviceStatus.MeasureProgramsChanged += MeasureProgramIDs.OnMeasureProgramsChanged;
        }

        private void SetupDeviceInfo()
        {
            DeviceInfo.SendCommand += Connector.OnSendCommand;
            // The first request of the chain. Its reply raises DeviceInfoReceived, which reaches
            // the firmware check and the device status.
            DeviceInfo.SendCommandInvoke();
            DeviceInfo.DeviceInfoReceived += OnDeviceInfoReceived;
            DeviceInfo.DeviceInfoReceived += DeviceStatus.OnDeviceInfoReceived;
        }

        /// <summary>
        /// Under the lock, stops and disposes both timers, drops the connector and every sub-model,
        /// and sets the status to Unknown so that ConnectToDevice can run again.
        /// </summary>
        public void DisconnectFromDevice()
        {
            lock (_locker)
            {
                if (ControlTimer != null)
                {
                    ControlTimer.Stop();
                    ControlTimer.Elapsed -= OnTimedControlEvent;
                    ControlTimer.Dispose();
                    ControlTimer = null;
                }

                StopLogTimer();

                Connector = null;
                MeasurementDate = null;
                DeviceInfo = null;
                DeviceStatus = null;
                _measureProgramIDs = null;
                _measureProgramStrings = null;
                MeasurementIDs = null;
                DirectoryWriter = null;
                MeasureValues = null;
                MeasureControl = null;

                MeasureStatus = Status.Unknown;
            }
        }

        public void StartControlTimer()
        {
            // Auto-reset every 1000 ms. Each tick polls the measure control and device status in
            // OnTimedControlEvent.
            ControlTimer = new System.Timers.Timer
            {
                Interval = 1000,
                AutoReset = true,
            };
            ControlTimer.Elapsed -= OnTimedControlEvent;
            ControlTimer.Elapsed += OnTimedControlEvent;
            ControlTimer.Start();
        }

        /// <summary>
        /// Raises the process to RealTime priority with boost for the length of logging, and
        /// StopLogTimer restores Normal. When the selected control allows only one-second
        /// intervals, the requested interval is replaced by 1000 ms.
        /// </summary>
        private void StartLogTimer(double interval)
        {
            if (MeasureControl.SelectedControl.IsOnlyOneSecondIntervalAllowed)
                interval = 1000;

            var process = System.Diagnostics.Process.GetCurrentProcess();
            process.PriorityBoostEnabled = true;
            process.PriorityClass = System.Diagnostics.ProcessPriorityClass.RealTime;

            _interval = TimeSpan.FromMilliseconds(interval);
            // The first tick lands near the 999 ms mark of the current second. For example, at
            // 12:00:05.250 the due time is 999 - 250 = 749 ms, giving about 12:00:05.999, with
            // later ticks every interval after that.
            _logTimer = new Timer(OnTimedLogEvent, null, 999 - DateTime.Now.Millisecond, (int)_interval.TotalMilliseconds);

            // Checks the protocol length at once, against the start date of the current
            // measurement.
            HasNewMeasurementStarted(MeasurementDate.Date.Value);
            // For timed measurements, starts the UI countdown and passes CounterFinished as its
            // callback.
            if (AppSettingsModel.Instance.IsTimedMeasurementAvailable)
                Messenger.Default.Send(new CounterTimeMessage(TimeSpan.FromMinutes(AppSettingsModel.Instance.TimedMeasurement.TotalMinutes), CounterFinished));
        }

        private void StopLogTimer()
        {
            var process = System.Diagnostics.Process.GetCurrentProcess();
            process.PriorityBoostEnabled = false;
            process.PriorityClass = System.Diagnostics.ProcessPriorityClass.Normal;

            if (_logTimer != null)
            {
                _logTimer.Dispose();
                _logTimer = null;
            }

            if (AppSettingsModel.Instance.IsTimedMeasurementAvailable)
            {
                // Sending nulls clears the countdown.
                Messenger.Default.Send(new CounterTimeMessage(null, null));
            }
        }

        /// <summary>
        /// Realigns the log timer when a tick came more than one interval after the previous one.
        /// For interval 1000 and a late tick at .200 ms, the delay is 1000 - 201 = 799 ms, so the
        /// next tick lands at about .999. At .700 ms the delay is 1000 - 701 + 1000 = 1299 ms, so
        /// the next tick lands near the end of the following second. Ticks at 90 ms or less, or at
        /// 910 ms or more, leave the timer unchanged.
        /// </summary>
        private async Task CheckTimer(DateTime now)
        {
            await Task.Run(() =>
            {
                if (now.Subtract(_previousTimeStamp) > _interval)
                {
                    if (now.Millisecond > 90 && now.Millisecond < 500)
                    {
                        var delayTime = (int)(_interval.TotalMilliseconds - (1 + now.Millisecond));
                        _logTimer.Change(delayTime, (int)_interval.TotalMilliseconds);
                    }
                    else if (now.Millisecond < 910 && !(now.Millisecond < 500))
                    {
                        var delayTime = (int)(_interval.TotalMilliseconds - (1 + now.Millisecond) + 1000);
                        _logTimer.Change(delayTime, (int)_interval.TotalMilliseconds);
                    }
                }

                _previousTimeStamp = now;
            });
        }

        /// <summary>
        /// Order matters: blobs are reset before InitialSave creates new records. Only then is the
        /// status set to Starting and the log timer restarted with the configured interval.
        /// </summary>
        private void StartNewMeasurement()
        {
            ResetForNewMeasurement();
            InitialSave();

            MeasureStatus = Status.Starting;
            StopLogTimer();
            StartLogTimer(AppSettingsModel.Instance.LogInterval.TotalMilliseconds);
        }

        /// <summary>
        /// Applies only when timed measurement is off. Once the protocol length from measStartTime
        /// is reached, logging stops and a fresh measurement starts, unless the license log limit
        /// is also reached. It returns true in either case, so the caller skips reading values on
        /// that tick.
        /// </summary>
        private bool HasNewMeasurementStarted(DateTime measStartTime)
        {
            if (!AppSettingsModel.Instance.IsTimedMeasurementAvailable && AppSettingsModel.IsMaxProtocolLengthReached(measStartTime))
            {
                StopLogTimer();

                if (!LicenseLimitationModel.IsMaxLogTimeReached(measStartTime))
                {
                    StartNewMeasurement();
                }
                return true;
            }

            return false;
        }

        private Task SaveMeasureValuesAsync(AllMeasureValues measureValues)
        {
            return Task.Run(() =>
            {
                // Values are stored under the blob ID of the current measurement date.
                return measureValues.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            });
        }
        private Task UpdateDeviceInfoAsync(MeasureInfo32 measureInfo)
        {
            return Task.Run(() =>
            {
                var resources = GetResources();
                // Runs once per device. On the first measure info it refreshes names and units
                // when the resource extension differs from the device country, loads the settings,
                // and sends the selected table and graph values to the UI if this container is
                // selected.
                if (!Device.IsInitialStateSet)
                {
                    Device.IsInitialStateSet = true;

                    if (resources.Extension != $"{DeviceInfo.DeviceInfo.Country}")
                    {
                        // new device - has different country or language
                        MeasureValues.UpdateNamesAndUnits();
                    }

                    LoadSettings();
                    var selectedControl = MeasureControl.SelectedControl;
                    if (selectedControl != null)
                    {
                        if (IsSelected)
                        {
                            Messenger.Default.Send(new SelectedValuesMessage(selectedControl.TableValues, selectedControl.IsItemVisible), ViewModelLocator.LiveSelectedValuesTable);
                            Messenger.Default.Send(selectedControl.GraphValues, ViewModelLocator.UpdateLiveSelectedValuesGraph);
                        }
                    }
                }


                // Prefers the controls received from the device over the resource control loader.
                IResourceLoader<Controls> controls = (IResourceLoader<Controls>)MeasurementControl.Controls ?? resources.ControlLoader;
                MeasureControl.UpdateWith(measureInfo, controls, resources.FuelLoader);
            });
        }
        public XmlResourceModel GetResources()
        {
            var deviceInfo = DeviceInfo.DeviceInfo;
            // Devices without a country (international ones) use the UI culture, e.g. "de-DE" becomes
            // "de_DE". Other devices use their serial and country.
            return deviceInfo.Country == CountryCodeType.none
                ? XmlRessourceFactory.Instance.GetResourceModelForDevice(null, System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.Replace("-", "_"))
                : XmlRessourceFactory.Instance.GetResourceModelForDevice(deviceInfo.MIN.Serial, $"{deviceInfo.Country}");
        }

        public void LoadSettings()
        {
            var res = GetResources();
            var settings = SettingsModel.GetInstance(RepositoryAccess.Repo);

            // Same fallback as in UpdateDeviceInfoAsync: device controls first, then the resource
            // loader.
            var control = (IResourceLoader<Controls>)MeasurementControl.Controls ?? res.ControlLoader;

            var validMeasureId = CheckControlIsAvailable(control, settings);

            MeasureControl.SetNamesWith(control, res.FuelLoader, validMeasureId, settings.SelectedFuelId);
        }

        /// <summary>
        /// Returns the saved program id when it exists and is available, or when there are no XML
        /// fields at all. Otherwise it returns the first available control's ValueID, or -1 if none
        /// is available. Example: saved id 3 is unavailable and control 5 is the first available
        /// one, so 5 is returned.
        /// </summary>
        private static int CheckControlIsAvailable(IResourceLoader<Controls> control, SettingsModel settings)
        {
            if (control.XMLFields != null)
            {
                var selectedControl = control.XMLFields.Control.FirstOrDefault(c => c.ValueID.Equals(settings.SelectedProgramId) && c.IsAvailable);
                if (selectedControl == null)
                {
                    selectedControl = control.XMLFields.Control.FirstOrDefault(c => c.IsAvailable);
                    return selectedControl != null ? selectedControl.ValueID : -1;
                }
            }
            return settings.SelectedProgramId;
        }

        #region Save Methods
        /// <summary>
        /// Creates Directory and File in DB and 
        /// writes all values before measurement starts
        /// </summary>
        public void InitialSave()
        {
            // The date is saved first because every later save is keyed to
            // MeasurementDate.BlobModel.ID.
            MeasurementDate.Date = DateTime.Now;
            MeasurementDate.SaveToRepo(true);
            DeviceInfo.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            DirectoryWriter.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            MeasureControl.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            MeasurementControl.SaveToRepo(true, MeasurementDate.BlobModel.ID);

            CheckSelectedControl();
            // The graph is initialised only for the device that has focus.
            if (Device.HasFocus)
            {
                Messenger.Default.Send(MeasureControl.SelectedControl.GraphValues, "InitLiveSelectedValuesGraph");
            }
        }

        public void ResetForNewMeasurement()
        {
            MeasurementDate.ResetBlob();
            DeviceInfo.ResetBlob();
            DeviceStatus.ResetBlob();
            MeasurementIDs.ResetBlob();
            DirectoryWriter.ResetBlob();
            MeasureValues.ResetBlob();
            MeasureControl.ResetBlob();
            MeasurementControl.ResetBlob();
        }
        #endregion

        #endregion

        #region Control Methods
        /// <summary>
        /// Acts as a toggle. While Starting it stops the device and sets Stopped. In any other
        /// state it starts the device, sets Measuring and resets the marker counter.
        /// </summary>
        public void StartStop()
        {
            if (MeasureStatus == Status.Starting)
            {
                MeasureControl.StopMeasurement();
                MeasureStatus = Status.Stopped;
                Messenger.Default.Send("dummydata", "MeasurementStopped");
            }
            else
            {
                // 255 is sent unless the selected control allows a purge limit. In that case the
                // CoLimit stored for the selected measure id is sent instead.
                var isLimitControl = (byte)255;
                if (MeasureControl.SelectedControl.IsPurgeLimitAllowed)
                {
                    var limitControlModel = ControlDBModel.GetControlDBModelForKey(RepositoryAccess.Repo, MeasureControl.SelectedMeasureId);
                    isLimitControl = (byte)limitControlModel.CoLimit;
                }

                MeasureControl.StartMeasurement(isLimitControl);
                MeasureStatus = Status.Measuring;
                Messenger.Default.Send((string)null, "MarkerCounterReset");
                Messenger.Default.Send((IMeasurementContainer)this, "MeasurementStarted");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Polls the measure control and device status off the timer thread. Their replies come
        /// back through the events wired in ConnectToDevice.
        /// </summary>
        private async void OnTimedControlEvent(object source, EventArgs e)
        {
            await Task.Run(() => {
                MeasureControl.SendCommandInvoke();
                DeviceStatus.SendCommandInvoke();
            });
        }
        private async void OnTimedLogEvent(Object state)
        {

            // Captured before the work, so CheckTimer measures drift from the moment the tick
            // fired.
            var now = DateTime.Now;
            await Task.Run(() =>
            {
                // Skips reading values on a tick where the protocol length rolled over into a new
                // measurement.
                if (!HasNewMeasurementStarted(MeasurementDate.Date.Value))
                    MeasureValues.SendCommandInvoke();
            });
            CheckTimer(now);
        }
        private void OnDisconnected(object sender, EventArgs e)
        {
            // Ignores disconnects from any device other than the current connector's.
            if (Connector != null && Connector.Device == sender)
            {
                DisconnectFromDevice();
            }
        }
        protected override void OnConnectionError(Exception ex)
        {
            // Errors whose message contains "Wrong command!" are dropped without base handling or
            // a dialog.
            if (ex.Message.Contains("Wrong command!"))
                return;

            base.OnConnectionError(ex);
            System.Windows.MessageBox.Show(Resources.NoAnswerFromDevice + " " + Device.Name, "VelvaNix", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);

        }
        private void OnDeviceInfoReceived()
        {
            // Shows an update notice when the firmware check fails. The connection continues
            // either way.
            if (!FirmwareHelper.Check(DeviceInfo.DeviceInfo))
            {
                System.Windows.MessageBox.Show(FirmwareHelper.UpdateText, "Update", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Maps the program the device reports onto MeasureStatus after updating names and
        /// controls. Program 0 stops logging unless the status is Measuring or Stopping. Program 7
        /// moves Measuring or Stopping to Starting. Any other program starts a new measurement from
        /// Measuring or Stopping, unless O2Ref is 255. IsBusy is cleared at the end, whichever
        /// program arrives.
        /// </summary>
        protected async void OnMeasureInfoChanged(MeasureInfo32 measureInfo)
        {
            await UpdateDeviceInfoAsync(measureInfo);

            switch (measureInfo.MeasureProgram)
            {
                case 0: // wait

                    if (MeasureStatus != Status.Measuring && MeasureStatus != Status.Stopping)
                    {
                        StopLogTimer();
                        MeasureStatus = Status.Stopping;
                    }
                    break;
                case 7: // purge

                    if (MeasureStatus == Status.Measuring || MeasureStatus == Status.Stopping)
                        MeasureStatus = Status.Starting;
                    break;
                default:
                    if (MeasureStatus == Status.Measuring || MeasureStatus == Status.Stopping)
                    {
                        if (measureInfo.O2Ref != 255)
                            StartNewMeasurement();
                    }
                    break;
            }

            IsBusy = false;
        }

        protected void OnMeasureValuesChanged(AllMeasureValues measureValues)
        {
            if (this is LiveMeasurementContainer lm && lm.MeasureStatus == Status.Starting && MeasureValues.Collection?.Count > 0 && MeasureControl.SelectedControl.IsItemVisible != ItemVisibility.Hide)
            {
                // Saves a clone, not the live collection, on a background task. Values are saved
                // only while Starting, when some exist, and when the selected control is not
                // hidden.
                SaveMeasureValuesAsync(MeasureValues.Clone() as AllMeasureValues);
            }
            // The first measure values after connecting start the one-second control polling.
            if (ControlTimer == null)
            {
                StartControlTimer();
            }
        }

        private async void OnControlsChanged(Controls controls)
        {
            await Task.Run(() =>
            {
                // Merges resource attributes only when the device list has no control with ValueID
                // 0. In either case the settings are reloaded and the selected control rechecked.
                if (!controls.Control.Any(x => x.ValueID == 0))
                {
                    var res = GetResources();
                    res.UpdateWithResourceControlAttributes(ref controls);
                    MeasurementControl.Controls = new ControlsModel<Controls>(controls);
                }
                LoadSettings();
                CheckSelectedControl();
            });
        }
        private async void OnMeasureIdsChanged(MeasureProgramIDs measureProgramIDs)
        {
            await Task.Run(() =>
            {
                // Keeps the container busy until OnMeasureInfoChanged clears the flag.
                this.IsBusy = true;

                // One-shot handler: it unsubscribes itself and the string loader, so later program
                // ID changes do not rerun the init chain. It then links device status values to
                // measurement IDs and measure values to OnMeasureValuesChanged.
                MeasureProgramIDs.MeasureProgramIDsChanged -= OnMeasureIdsChanged;
                MeasureProgramIDs.MeasureProgramIDsChanged -= MeasureProgramStrings.OnMeasureProgramsIdsChanged;

                DeviceStatus.MeasureValuesChanged += MeasurementIDs.OnMeasureValuesChanged;

                MeasureValues.MeasureValuesChanged += OnMeasureValuesChanged;
            });
        }
        #endregion
    }
}
