/*
 * Groups several live Modbus devices, one per connection model, into one measurement container.
 * Its name and LiveValues are merged from the member devices. Connecting walks the members one
 * after another, and each timer tick polls them in list order. Saving gives every member the bus's
 * measurement date. The blob stored for the bus is the members' measurement-date blob IDs laid end
 * to end.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using CommandCommunication.Interface;
using SELROVIA.Modbus.Models;
using CommandCommunication.SelectedControl;
using SELROVIA.Modbus.Communication;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus.Interfaces;
using CommandCommunication.Types;
using SELROVIA.Modbus.Collections;
using System.Collections;
using DatabaseClasses;

namespace SELROVIA.Modbus.Devices
{
    public class LiveModbusBus : BaseLiveModbusDevice
    {

        public List<IMRUDeviceModel> BusDevices { get; set; }

        /// <summary>
        /// Names are combined one member at a time before BusDevices is replaced; the merged values
        /// are rebuilt afterwards. All of this runs on a pool thread.
        /// </summary>
        public Task SetBusDevices(List<IMRUDeviceModel> devices)
        {
            return Task.Run(async () =>
            {
                foreach (var device in devices)
                {
                    await device.CombineNames();
                }
                BusDevices = devices;
                await MakeModbusValues(false);
            });
        }

        /// <summary>
        /// A null list gives false, while an empty list gives true, because All over no items is
        /// true.
        /// </summary>
        public override bool IsConnected => (BusDevices != null) && BusDevices.All((device) => device.IsConnected);


        public override Action<TimeSpan> CounterFinished { get; protected set; }

        public LiveModbusBus(IEnumerable<ModbusConnectionModel> connectionModels, ModbusMasterCreator masterCreator, ISelectedControlRepository repo) : base(repo)
        {
            DeviceState = DeviceState.Disconnected;
            // Each model gets repo as an IModbusRepository (null if repo is another type) and
            // becomes a LiveModbusDevice flagged as part of a bus. The first model becomes this
            // bus's ConnectionModel, which is used in the description and the hash code.
            if (connectionModels != null && connectionModels.Count() > 0)
            {
                List<IMRUDeviceModel> list = connectionModels.Select(con =>
                {
                    con.Repo = repo as IModbusRepository;
                    return new LiveModbusDevice(con, masterCreator, repo, true);
                }).Cast<IMRUDeviceModel>().ToList();

                BusDevices = new List<IMRUDeviceModel>();
                BusDevices.AddRange(list);

                ConnectionModel = connectionModels.FirstOrDefault();
            }
            _masterCreator = masterCreator;
            ConnectionDescription = string.Format("{0} {1}", ConnectionType, ConnectionModel);
            MakeModbusValues(false);
        }

        /// <summary>
        /// Unlike the list constructor, this one leaves BusDevices null and subscribes to its own
        /// DeviceStateChanged.
        /// </summary>
        public LiveModbusBus(ModbusConnectionModel connectionModel, ModbusMasterCreator masterCreator, ISelectedControlRepository repo) : base(repo)
        {
            DeviceState = DeviceState.Disconnected;
            ConnectionModel = connectionModel;
            _masterCreator = masterCreator;
            ConnectionDescription = string.Format("{0} {1}", ConnectionType, ConnectionModel);
            DeviceStateChanged += LiveModbusDevice_DeviceStateChanged;
        }

        public override Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            return Task.Run(() =>
            {
                DeviceState = DeviceState.Connecting;
                if (BusDevices != null)
                {
                    var devices = BusDevices.GetEnumerator();
                    // connect is itself the success callback handed to each member. For members A,
                    // B and C: connect(null) finds not all connected and starts A; A's success
                    // calls connect, which starts B, then C, and the fourth call sees all
                    // connected and reports success. If the shared enumerator runs out first, or
                    // any member reports an error, every member is disconnected and onError is
                    // called.
                    async void connect(IMRUDeviceModel dev)
                    {
                        if (BusDevices.All((device) => device.IsConnected))
                        {
                            HasFocus = true;
                            IsSelected = true;
                            DeviceState = DeviceState.Connected;
                            onSuccess?.Invoke(this);
                        }
                        else
                        {
                            devices.MoveNext();
                            if (devices.Current != null)
                                await devices.Current.Connect(connect, (exception) =>
                                {
                                    BusDevices.ForEach(d => d.Disconnect());
                                    DeviceState = DeviceState.Disconnected;
                                    onError?.Invoke(exception);
                                });
                            else
                            {
                                BusDevices.ForEach(d => d.Disconnect());
                                DeviceState = DeviceState.Disconnected;
                                onError?.Invoke(new Exception());
                            }
                        }
                    }
                    connect(null);
                    // connect is async void and returns at its first pending await, so this can be
                    // raised before the chain has finished.
                    RaisePropertyChanged("IsConnected");
                }
            });
        }

        public override void Disconnect()
        {
            // Logging stops first, then the master reference is dropped and each member is
            // disconnected.
            StoppLogging();
            if (_modbusMaster != null)
            {
                _modbusMaster = null;
            }
            if (BusDevices != null) BusDevices.ForEach(dev => dev.Disconnect());
            DeviceState = DeviceState.Disconnected;
        }

        public override Task OnLiveValueSuccess(List<byte> response)
        {
            return Task.Run(() =>
            {
                // Graph values are forwarded only while the bus has focus; the response bytes are
                // not read.
                if (HasFocus)
                {
                    Messenger.Default.Send(GraphValues, UpdateModbusLiveSelectedValuesGraph);
                }
            });
        }

        public override void StartStopLogging(MaxProtocolLengthReached onlengthReached, LogInterval onLogInterval, StartTimedMeasurement onStartTimedMeasurement)
        {
            // When disconnected, this only connects without callbacks and does not start logging.
            // When connected, it stores the callbacks and starts logging. Any other state stops
            // logging.
            switch (DeviceState)
            {
                case DeviceState.Disconnected:
                    Connect(null, null);
                    break;
                case DeviceState.Connected:
                    _maxProtocolLengthReached = onlengthReached;
                    _logInterval = onLogInterval;
                    _startTimedMeasurement = onStartTimedMeasurement;
                    // The interval comes from the callback, or is 1000 when no callback is set.
                    StartLogging(_logInterval?.Invoke() ?? 1000);
				
					Messenger.Default.Send<string>(null, "MarkerCounterReset");
                    Messenger.Default.Send((IMeasurementContainer)this, "MeasurementStarted");
                    break;
                default:
                    StoppLogging();
                    Messenger.Default.Send<string>("dummydata", "MeasurementStopped");
                    break;
            }
        }

        protected override void ResetForNewMeasurement()
        {
            base.ResetForNewMeasurement();
            // Each member is cast to BaseLiveModbusDevice, and its date blob, own blob and
            // live-value blobs and values are cleared.
            foreach (var device in BusDevices.Cast<BaseLiveModbusDevice>())
            {
                device.MeasurementDate.ResetBlob();
                device.ResetBlob();
                device.LiveValues.ResetAllBlobs();
                device.LiveValues.ResetAllValues();
            }

        }

        protected override void InitialSave()
        {
            foreach (var device in BusDevices.Cast<BaseLiveModbusDevice>())
            {
                // Every member shares the bus's MeasurementDate object. Each member saves it,
                // saves its own blob under that blob's ID, and is then marked Logging.
                device.MeasurementDate = MeasurementDate;
                device.MeasurementDate.SaveToRepo(true, 0);
                device.SaveToRepo(true, MeasurementDate.BlobModel.ID);
                device.DeviceState = DeviceState.Logging;
            }
        }

        protected override async void OnElapsedTimer(object state)
        {
            // Members are polled in order through the recursive local function below. A member
            // whose Modbus request is still queued is skipped for this tick.
            var devices = BusDevices.GetEnumerator();
            devices.MoveNext();
            await LoadDevice(devices.Current as BaseLiveModbusDevice);

            async Task LoadDevice(BaseLiveModbusDevice device)
            {
                if (!await device.IsModbusEnqueued())
                {
                    // When the callback reports that the protocol for this date has reached its
                    // maximum length, logging is restarted instead of that member being read. The
                    // walk still goes on to the next members.
                    if (_maxProtocolLengthReached?.Invoke(MeasurementDate.Date.Value) ?? false)
                    {
                        StoppLogging();
                        StartLogging(_logInterval?.Invoke() ?? 1000);
                    }
                    else
                    {
                        device.GetLiveValues((int)(_logInterval?.Invoke() ?? 1000));
                    }
                }

                devices.MoveNext();
                if (devices.Current != null)
                    await LoadDevice(devices.Current as BaseLiveModbusDevice);
            }
        }

        /// <summary>
        /// Returns null rather than a task when BusDevices is null, so callers must check before
        /// awaiting.
        /// </summary>
        public override Task UpdateAvgPoints()
        {
            if (BusDevices != null)
            {
                return Task.WhenAll(BusDevices.Select((IMRUDeviceModel dev) => (dev as ModbusDevice).UpdateAvgPoints()));
            }

            return null;
        }

        protected override string GetInitGraphToken() => InitModbusLiveSelectedValuesGraph;

        /// <summary>
        /// busNames is ignored. The name is the member names joined with newlines, and LiveValues
        /// is a new collection over all the members' live values in member order.
        /// </summary>
        protected override Task MakeModbusValues(bool busNames = false)
        {
            return Task.Run(() =>
            {
                Name = string.Join("\n", BusDevices.Select(device => device.Name).ToArray());
                LiveValues = new LiveValueCollection(BusDevices.SelectMany<IMRUDeviceModel, IModbusValue>(b => (b as ModbusDevice).LiveValues).Select(v => v), Repo);
            });
        }

        public override Task MakeSelectedValues()
        {
            SelectedControl.LoadSelectedIDs();
            return SelectedControl.MakeCollections().ContinueWith(t =>
            {
                // Each member's LiveValuesReceived is routed to OnLiveValueSuccess, so any
                // member's update can refresh the bus graph.
                BusDevices.ForEach(dev => (dev as BaseLiveModbusDevice).LiveValuesReceived += OnLiveValueSuccess);
                GraphValues = SelectedControl.GraphValues;
                TableValues = SelectedControl.TableValues;
            });
        }

        public override void ResetBlob()
        {
        }

        protected override int GetTypeID()
        {
            return 208;
        }

        public override byte[] GetBlobData()
        {
            // BitConverter uses machine byte order, and the bytes follow member order.
            var data = BusDevices.SelectMany<IMRUDeviceModel, byte>((dev) => BitConverter.GetBytes(((dev as ModbusDevice).MeasurementDate.BlobModel.ID)));
            return data.ToArray();
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
        }

        /// <summary>
        /// True only when other is also a bus, members are equal pairwise in order, base equality
        /// holds and the counts match. If one list is null and the other holds three devices, the
        /// counts differ and the result is false. If both are null, the loop is skipped and base
        /// equality decides.
        /// </summary>
        public override bool Equals(IMRUDeviceModel other)
        {
            if (other is LiveModbusBus item)
            {
                var c1 = item.BusDevices?.Count;
                var c2 = BusDevices?.Count;

                if (c1 == c2 && c1.HasValue)
                {
                    for (int i = 0; i < item.BusDevices.Count; i++)
                    {
                        if (BusDevices[i].Equals(item.BusDevices[i])) continue;
                        else return false;
                    }
                }
                return base.Equals(item) && item.BusDevices?.Count == BusDevices?.Count;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Combines the connection model ID, DeviceID and member count into one tuple hash.
        /// </summary>
        public override int GetHashCode() => (ConnectionModel.ID, DeviceID, BusDevices?.Count).GetHashCode();

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
