/*
 * Drives one live Modbus device. The constructor loads the value definitions for the device's
 * name. Connect gets a master from the creator and treats the link as up only after a first
 * live-value read succeeds. StartStopLogging toggles a timed measurement. Reads go from
 * GetLiveValues through SendCommand and ReadFromServer, which wraps LiveValues in a
 * ModbusAddressHelper and hands it to the master. DeviceState is the shared state that decides
 * what StartStopLogging and each timer tick do. While the state is Measuring, each successful
 * response is saved under the current MeasurementDate blob.
 */
using CommandCommunication;
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Tools.Helper;

namespace SELROVIA.Modbus
{
    public partial class LiveModbusDevice : ModbusDevice
    {
        #region Constructor

        /// <summary>
        /// Set true only when Connect's first read succeeds, and set false by Disconnect and when
        /// no master is created. It is not derived from DeviceState.
        /// </summary>
        public bool IsConnected { get; set; } = false;

        public LiveModbusDevice(ModbusConnectionModel connectionModel, ModbusMasterCreator masterCreator, ISelectedControlRepository repo)
            : base(repo)
        {
            // Set before the state-change handler is attached, so this assignment does not trigger
            // MakeSelectedValues.
            DeviceState = DeviceState.Disconnected;

            ConnectionModel = connectionModel;
            // Null when no connection model is given. It must be set before InitModbusValues,
            // which looks up the device description by this name.
            Name = ConnectionModel?.Name;
            MasterCreator = masterCreator;

            // InitModbusValues is async void, so the constructor returns before MakeModbusValues
            // completes.
            InitModbusValues();

            // The model's ToString supplies the COM port for serial links, or address and port
            // otherwise.
            ConnectionDescription = $"{base.ConnectionDescription} {ConnectionModel}";

            DeviceStateChanged += LiveModbusDevice_DeviceStateChanged;
        }

        /// <summary>
        /// Rebuilds the selected values every time the state reaches Connected. This includes when
        /// StoppLogging drops back from Measuring.
        /// </summary>
        private void LiveModbusDevice_DeviceStateChanged(DeviceState deviceState)
        {
            if (deviceState == DeviceState.Connected)
            {
                MakeSelectedValues();
            }
        }

        /// <summary>
        /// Runs on the thread pool, holding the AllValues lock while each item is reset in parallel
        /// with a copy of its own ValueList. Every item must be a ModbusValue&lt;float&gt; for the
        /// cast to succeed. The returned task completes once all items are done.
        /// </summary>
        public Task UpdateAvgPoints()
        {
            return Task.Run(() =>
            {
                lock (AllValues)
                {
                    Parallel.ForEach<IMeasureValue>(AllValues, item =>
                        ((ModbusValue<float>)item).ResetValues(new List<DateValue>(item?.ValueList)));
                }
            });
        }

        #endregion

        #region Properties and Variables

        private bool _noDataReceived;

        /// <summary>
        /// Assigned OnCounterFinished when a timed measurement starts, so invoking it stops
        /// logging.
        /// </summary>
        public Action<TimeSpan> CounterFinished { get; internal set; }

        #endregion

        #region Communication

        public override IMRUDeviceModel Device => this;

        /// <summary>
        /// Dropping the master reference makes OnTimedEvent skip the queue check and ReadFromServer
        /// do nothing.
        /// </summary>
        public void Disconnect()
        {
            try { 
            if(ModbusMaster != null)
            {
                    ModbusMaster = null;
            }

            DeviceState = DeviceState.Disconnected;
                IsConnected = false;
            }

            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Creates a new master on each call. onSuccess and onError may be null, as
        /// StartStopLogging passes. While the first read is pending, DeviceState is Connecting.
        /// </summary>
        public void Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            ModbusMaster = MasterCreator.GetModbusMasterFor(ConnectionModel);

            DeviceState = DeviceState.Connecting;

            if (ModbusMaster != null)
            {
                GetLiveValues(data =>
                {
                    DeviceState = DeviceState.Connected;
                    IsConnected = true;

                    onSuccess?.Invoke(this);
                },
                ex =>
                {
                    DeviceState = DeviceState.Disconnected;
                    onError?.Invoke(ex);
                });
            }
            else
            {
                DeviceState = DeviceState.Disconnected;
                IsConnected = false;

                // A bare exception signals that the creator returned no master for this connection
                // model.
                onError?.Invoke(new Exception());
            }
        }

        /// <summary>
        /// The helper groups the values into register blocks for the configured slave. Its success
        /// callback passes null as data, so the success handlers must not rely on the byte list.
        /// </summary>
        private void ReadFromServer(IEnumerable<IModbusValue> values, ICommandWithActions command)
        {
            var helper = new ModbusAddressHelper(values, ConnectionModel.SlaveID)
            {
                OnError = ex => command.OnError?.Invoke(ex),
                OnSuccess = () => command.OnSuccess?.Invoke(null)
            };

            // With no master, nothing is read and neither callback fires.
            ModbusMaster?.ReadFromServer(helper);
        }

        #endregion

        #region Get Values

        async void InitModbusValues()
        {
            var dd = new ModbusDeviceDescription(false);
            // The parser is built from the description entry for Name before MakeModbusValues
            // runs.
            DeviceParser = new DeviceJsonParser(dd.GetJObjectForName(Name), Repo);

            await MakeModbusValues();
        }
        #endregion

        #region Liste Modbus Kommandos

        /// <summary>
        /// The timer's read path: results go to OnLiveValueSuccess and OnError rather than to
        /// Connect's callbacks.
        /// </summary>
        void GetLiveValues()
        {
            GetLiveValues(OnLiveValueSuccess, OnError);
        }

        void GetLiveValues(Action<List<byte>> onSuccess, Action<Exception> onError)
        {
            // The command id selects the branch taken in SendCommand.
            var command = new CommandWithActions
            {
                OnError = onError,
                OnSuccess = onSuccess,
                CommandId = (ushort)EModbusCommandIDs.eLiveValues
            };

            SendCommand(command);
        }
        #endregion

        #region Response from Server

        /// <summary>
        /// Clears NoDataReceived on every response. Graph values are pushed to the view only while
        /// the device has focus. Live values are saved only while Measuring with a MeasurementDate
        /// blob, keyed by that blob's ID.
        /// </summary>
        public override void OnLiveValueSuccess(List<byte> response)
        {
            try
            {
                NoDataReceived = false;

                if (HasFocus)
                    Messenger.Default.Send(GraphValues, UpdateModbusLiveSelectedValuesGraph);

                //Save Measurements
                if (DeviceState == DeviceState.Measuring && MeasurementDate?.BlobModel != null)
                {
                    LiveValues.ResetBlob();
                    LiveValues.SaveToRepo(MeasurementDate.BlobModel.ID);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A failed timer read only sets NoDataReceived. DeviceState and the timer are left
        /// unchanged.
        /// </summary>
        void OnError(Exception ex)
        {
            NoDataReceived = true;
        }

        #endregion

        #region Log stuff

        /// <summary>
        /// These three delegates are stored when logging starts and read later by the timer code.
        /// </summary>
        IsMaxProtocolLengthReachedDelegate IsMaxProtocolLengthReached { get; set; }
        GetLogIntervalDelegate GetLogInterval { get; set; }
        StartTimedMeasurementDelegate StartTimedMeasurement { get; set; }

        public ModbusConnectionModel ConnectionModel { get; set; }

        SELROVIAModbusMaster ModbusMaster { get; set; }

        ModbusMasterCreator MasterCreator { get; set; }

        #endregion

        #region Properties

        public bool NoDataReceived
        {
            get => _noDataReceived;
            set => Set(ref _noDataReceived, value);
        }

        #endregion

        #region Logging

        /// <summary>
        /// A single toggle driven by DeviceState. From Disconnected it only starts connecting, so a
        /// second call is needed to begin logging. From Connected it starts logging, using the
        /// delegate's interval or 1000 ms when none is given. From Measuring or Connecting it stops
        /// logging and announces that the measurement stopped.
        /// </summary>
        public void StartStopLogging(IsMaxProtocolLengthReachedDelegate iml, GetLogIntervalDelegate gli, StartTimedMeasurementDelegate stm)
        {
            if (DeviceState == DeviceState.Disconnected)
            {
                Connect(null, null);
            }
            else if (DeviceState == DeviceState.Connected)
            {
                IsMaxProtocolLengthReached = iml;
                GetLogInterval = gli;
                StartTimedMeasurement = stm;

                StartLogging(GetLogInterval?.Invoke() ?? 1000);
                Messenger.Default.Send(default(string), "MarkerCounterReset");
                Messenger.Default.Send<IMeasurementContainer>(this, "MeasurementStarted");
            }
            else
            {
                StoppLogging();
                Messenger.Default.Send("dummydata", "MeasurementStopped");
            }

        }

        /// <summary>
        /// Resets the blob of every value in the given collection.
        /// </summary>
        private static void ResetBlobIn(System.Collections.ObjectModel.ObservableCollection<IModbusValue> modbusValues)
        {
            foreach (var value in modbusValues)
            {
                value.ResetBlob();
            }

        }

        void ResetForNewMeasurement()
        {
            // Resets the date blob, the device blob and each live value's blob, then resets the
            // live values themselves, so a new measurement starts with no carried-over data.
            MeasurementDate.ResetBlob();
            ResetBlob();

            ResetBlobIn(LiveValues);
            LiveValues.Reset();
        }

        /// <summary>
        /// The MeasurementDate is saved first because the device's own save reads the BlobModel ID
        /// that this save provides.
        /// </summary>
        void InitialSave()
        {
            MeasurementDate.SaveToRepo(false, 0);
            SaveToRepo(false, MeasurementDate.BlobModel.ID);
        }

        /// <summary>
        /// DeviceState becomes Measuring only after the reset and initial save. OnLiveValueSuccess
        /// stores data only in that state.
        /// </summary>
        void StartLogging(double interval)
        {
            StartTimer(interval);
            ResetForNewMeasurement();
            InitialSave();

            DeviceState = DeviceState.Measuring;
        }

        /// <summary>
        /// Acts only while Measuring. Returning to Connected also rebuilds the selected values
        /// through the state-change handler.
        /// </summary>
        void StoppLogging()
        {
            if (DeviceState == DeviceState.Measuring)
            {
                DeviceState = DeviceState.Connected;
                StopTimer();
            }

        }
        #endregion TimerLog

        #region Timer

        DispatcherTimer Timer { get; set; }

        /// <summary>
        /// Does nothing if a timer already exists, so a restart must go through StopTimer first, as
        /// StoppLogging does.
        /// </summary>
        void StartTimer(double interval)
        {
            if (Timer != null)
                return;

            Timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(interval)
            };
            Timer.Tick += OnTimedEvent;
            Timer.Start();

            // A timed measurement is signalled only when StartTimedMeasurement was supplied.
            // StopTimer later invokes it with false.
            if (StartTimedMeasurement != null)
            {
                CounterFinished = OnCounterFinished;
                StartTimedMeasurement?.Invoke(true);
            }
        }

        void OnCounterFinished(TimeSpan obj)
        {
            StoppLogging();
        }

        void StopTimer()
        {
            Timer?.Stop();
            // Clearing the reference lets the next StartTimer create a fresh timer.
            Timer = null;

            StartTimedMeasurement?.Invoke(false);
        }

        /// <summary>
        /// Each tick does one of two things. If blocks are still queued in the master, for example
        /// three, it calls CheckAddressQueue and requests no new read. Otherwise it either restarts
        /// the measurement or requests live values. MeasurementDate.Date must have a value here.
        /// </summary>
        void OnTimedEvent(Object source, EventArgs e)
        {
            if (ModbusMaster != null && ModbusMaster.GetQueueSize() > 0)
            {
                ModbusMaster.CheckAddressQueue();
            }
            else
            {
                if (IsMaxProtocolLengthReached?.Invoke(MeasurementDate.Date.Value) ?? false)
                {
                    // When the protocol length limit is reached, stop and start again with the
                    // same interval source. This begins fresh blobs under a new initial save.
                    StoppLogging();
                    StartLogging(GetLogInterval?.Invoke() ?? 1000);
                }
                else
                {
                    GetLiveValues();
                }
            }
        }

        #endregion

        #region Event
        public event EventHandler Disconnected;

        public event Action SendCommandFinished;

        public event Action DeviceResend;
        #endregion

        #region ICommer
        [Flags]
        public enum EModbusCommandIDs
        {
            eStatus = 0,
            eLiveValues = 1
        }

        /// <summary>
        /// Only eLiveValues is handled. Any other id does nothing and fires no callback.
        /// </summary>
        public void SendCommand(ICommandWithActions command)
        {
            switch ((EModbusCommandIDs)command.CommandId)
            {
                case EModbusCommandIDs.eLiveValues:
                    ReadFromServer(LiveValues, command);
                    break;
            }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Stops logging and disconnects before the base dispose. Both happen only when disposing,
        /// but IsDisposed is set either way, so a second call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    StoppLogging();
                    Disconnect();

                    base.Dispose(disposing);
                }

                IsDisposed = true;
            }
        }

        #endregion

        public void Reset()
        {
        }

        /// <summary>
        /// The message token used to initialise the live selected-values graph.
        /// </summary>
        protected override string GetInitGraphToken() => InitModbusLiveSelectedValuesGraph;
        private string _connectionDescription;
        public override string ConnectionDescription
        {
            get => _connectionDescription;
            protected set => Set(ref _connectionDescription, value);
        }

        /// <summary>
        /// A new RelayCommand is created on every get. It only raises the Disconnected event and
        /// does not call Disconnect.
        /// </summary>
        public ICommand DisconnectCommand => new RelayCommand(()=> Disconnected?.Invoke(this, EventArgs.Empty));
    }
}
