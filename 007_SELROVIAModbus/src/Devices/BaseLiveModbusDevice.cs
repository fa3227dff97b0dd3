/*
 * Base for Modbus devices that connect through a master, poll live values on a timer while
 * logging, and run a firmware update as a chain of register writes and reads. Connect obtains the
 * master from _masterCreator and treats the first successful live-value read as proof of
 * connection. StartStopLogging resets and saves a new measurement, then starts a timer aligned to
 * full seconds. Each tick requests live values unless the master still has queued work, and nudges
 * the timer back toward the second boundary. Firmware commands are routed by register address, and
 * each success callback sends the next step; DoCheckNext holds the step to run after an error
 * check passes. Errors are added to ModbusErrors on the UI thread and set NoDataReceived.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using SELROVIA.Modbus.Communication;
using SELROVIA.Modbus.Exceptions;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models;
using SELROVIA.Modbus.Models.Values;
using SELROVIA.Modbus.Models.Values.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Tools.Helper;
using ICommandWithActions = CommandCommunication.Interface.ICommandWithActions;
using IMeasurementContainer = CommandCommunication.Interface.IMeasurementContainer;
using IMRUDeviceModel = CommandCommunication.Interface.IMRUDeviceModel;
using ISelectedControlRepository = CommandCommunication.Interface.ISelectedControlRepository;
using Process = System.Diagnostics.Process;
using ProcessPriorityClass = System.Diagnostics.ProcessPriorityClass;
using SelectedValues = CommandCommunication.SelectedControl.SelectedValues;
using Timer = System.Threading.Timer;

namespace SELROVIA.Modbus.Devices
{
    public abstract class BaseLiveModbusDevice : ModbusDevice, IMRUDeviceModel
    {
        /// <summary>
        /// Status is 0 and LiveValues is 1; SendCommand checks only for LiveValues and matches
        /// every other id against firmware update register addresses.
        /// </summary>
        [Flags]
        public enum EModbusCommandIDs
        {
            Status,
            LiveValues
        }

        /// <summary>
        /// Time of the previous timer tick; CheckTimer compares each tick with it to decide whether
        /// the tick came late or early.
        /// </summary>
        private DateTime _previousTimeStamp;
        /// <summary>
        /// Timer period, set by StartTimer from the log interval in milliseconds.
        /// </summary>
        private TimeSpan _interval;
        /// <summary>
        /// Step run after a firmware error check succeeds: CheckNextFileContent while file parts
        /// are being sent, FinishUpdate after the update command, null once FinishUpdate has run.
        /// </summary>
        private CheckNext DoCheckNext;

        /// <summary>
        /// Null when no logging timer runs; StartTimer does nothing while it is set.
        /// </summary>
        protected Timer _timer;
        /// <summary>
        /// Set by Connect and cleared by Disconnect; while it is null, reads and writes finish
        /// without sending a request or calling any callback.
        /// </summary>
        protected SELROVIAModbusMaster _modbusMaster;
        /// <summary>
        /// Connect dereferences this, so it must be assigned before Connect is called.
        /// </summary>
        protected ModbusMasterCreator _masterCreator;
        /// <summary>
        /// Called on each tick with the measurement date; a true result starts a fresh measurement.
        /// </summary>
        protected MaxProtocolLengthReached _maxProtocolLengthReached;
        /// <summary>
        /// Supplies the log interval in milliseconds; 1000 is used when it is null.
        /// </summary>
        protected LogInterval _logInterval;
        /// <summary>
        /// Called with true when the timer starts and with false on every StopTimer.
        /// </summary>
        protected StartTimedMeasurement _startTimedMeasurement;
        /// <summary>
        /// Invoked with the raw response after each successful live-value read.
        /// </summary>
        public LiveValuesReceived LiveValuesReceived;
        private bool _noDataReceived;
        private string _connectionDescription;

        public event EventHandler Disconnected;

        public event Action SendCommandFinished;

        public event Action DeviceResend;

        /// <summary>
        /// Supplies the master, the slave id and the log file name, and is one of the two fields
        /// that decide equality.
        /// </summary>
        public ModbusConnectionModel ConnectionModel { get; protected set; }

        /// <summary>
        /// Set to true only after the first live-value read in Connect succeeds; SetModbusValues
        /// sends nothing while it is false.
        /// </summary>
        public virtual bool IsConnected { get; set; } = false;

        public override IMRUDeviceModel Device { get => this; }

        /// <summary>
        /// StartTimer assigns OnCounterFinished here when a timed-measurement callback exists, so
        /// the end of the count stops logging.
        /// </summary>
        public abstract Action<TimeSpan> CounterFinished { get; protected set; }

        /// <summary>
        /// Cleared at each logging start and filled by OnError.
        /// </summary>
        public ObservableCollection<ModbusError> ModbusErrors { get; }

        /// <summary>
        /// True after any error reported through OnError, false again after the next successful
        /// live-value read.
        /// </summary>
        public bool NoDataReceived { get => _noDataReceived; set => Set(ref _noDataReceived, value); }

        public override string ConnectionDescription { get => _connectionDescription; protected set => Set(ref _connectionDescription, value); }

        public BaseLiveModbusDevice(ISelectedControlRepository repo) : base(repo)
        {
            ModbusErrors = new ObservableCollection<ModbusError>();
        }

        /// <summary>
        /// Once the device reports Connected, the selected values are built so they can be chosen
        /// for display.
        /// </summary>
        protected virtual async void LiveModbusDevice_DeviceStateChanged(CommandCommunication.Types.DeviceState deviceState)
        {
            if (deviceState == CommandCommunication.Types.DeviceState.Connected)
            {
                await MakeSelectedValues();
            }
        }

        #region Commands

        /// <summary>
        /// Uses the default handlers, which update the graph and record errors.
        /// </summary>
        public void GetLiveValues(int? timeout_ms = null) => GetLiveValues(OnLiveValueSuccess, OnError, timeout_ms);

        /// <summary>
        /// SendCommand routes this id to a read of the whole LiveValues collection.
        /// </summary>
        protected void GetLiveValues(Func<List<byte>, Task> onSuccess, Action<Exception> onError, int? timeout_ms = null)
        {
            SendCommand(new CommandCommunication.Model.CommandWithActions()
            {
                OnSuccess = (List<byte> response) => onSuccess(response),
                OnError = onError,
                CommandId = (ushort)EModbusCommandIDs.LiveValues
            }, timeout_ms);
        }

        /// <summary>
        /// commandId is a register address that SendCommand looks up among the firmware update
        /// addresses; while the device is not connected, the call is dropped and no callback runs.
        /// </summary>
        public void SetModbusValues(int commandId, Func<List<byte>, Task> onSuccess, Action<Exception> onError, byte[] payload, int? timeout_ms = null)
        {
            if (IsConnected)
            {
                SendCommand(new CommandCommunication.Model.CommandWithActions()
                {
                    OnSuccess = (List<byte> response) => onSuccess(response),
                    OnError = onError,
                    CommandId = (ushort)commandId,
                    Payload = payload?.ToList()
                }, timeout_ms);
            }
        }

        #endregion

        #region Logging

        /// <summary>
        /// Acts as a toggle: when Disconnected it only connects and starts no logging; when
        /// Connected it starts a new measurement; in any other state it stops, and StoppLogging
        /// acts only on Logging.
        /// </summary>
        public virtual void StartStopLogging(MaxProtocolLengthReached onlengthReached, LogInterval onLogInterval, StartTimedMeasurement onStartTimedMeasurement)
        {
            if (DeviceState == CommandCommunication.Types.DeviceState.Disconnected)
            {
                Connect(null, null);
            }
            else
            {
                if (DeviceState == CommandCommunication.Types.DeviceState.Connected)
                {
                    _maxProtocolLengthReached = onlengthReached;
                    _logInterval = onLogInterval;
                    _startTimedMeasurement = onStartTimedMeasurement;

                    // Errors from the previous measurement are dropped.
                    ModbusErrors.Clear();

                    StartLogging(_logInterval?.Invoke() ?? 1000);

                    Messenger.Default.Send((string)null, "MarkerCounterReset");
                    Messenger.Default.Send(this as IMeasurementContainer, "MeasurementStarted");
                }
                else
                {
                    StoppLogging();
                    // The stop message is sent even when StoppLogging found no running log.
                    Messenger.Default.Send("dummydata", "MeasurementStopped");
                }
            }
        }

        /// <summary>
        /// Clears blobs and values so the new measurement starts empty.
        /// </summary>
        protected virtual void ResetForNewMeasurement()
        {
            MeasurementDate.ResetBlob();
            ResetBlob();
            LiveValues.ResetAllBlobs();
            LiveValues.ResetAllValues();
        }

        protected virtual void InitialSave()
        {
            // The measurement date is saved first because the device save that follows refers to
            // its blob ID.
            MeasurementDate.SaveToRepo(false);
            SaveToRepo(false, MeasurementDate.BlobModel.ID);
        }

        /// <summary>
        /// The timer is started after the blobs are reset and saved and the state is Logging, so
        /// its first tick acts on the new measurement.
        /// </summary>
        protected void StartLogging(double interval)
        {
            ResetForNewMeasurement();
            InitialSave();
            DeviceState = CommandCommunication.Types.DeviceState.Logging;
            StartTimer(interval);
        }

        /// <summary>
        /// Does nothing unless the state is Logging, so calling it in other states leaves the timer
        /// as it is.
        /// </summary>
        protected void StoppLogging()
        {
            if (DeviceState == CommandCommunication.Types.DeviceState.Logging)
            {
                DeviceState = CommandCommunication.Types.DeviceState.Connected;
                StopTimer();
            }
        }

        /// <summary>
        /// Raises the process to RealTime priority for the length of the logging.
        /// </summary>
        protected virtual void StartTimer(double interval)
        {
            if (_timer != null)
                return;

            Process currentProcess = Process.GetCurrentProcess();
            currentProcess.PriorityBoostEnabled = true;
            currentProcess.PriorityClass = ProcessPriorityClass.RealTime;
            _interval = TimeSpan.FromMilliseconds(interval);
            // The due time makes the first tick land just before the next full second; at
            // 10:00:00.250 it is 749 ms, so the tick comes near 10:00:00.999, and later ticks
            // follow every interval.
            _timer = new Timer(new TimerCallback(OnElapsedTimer), DateTime.Now, 999 - DateTime.Now.Millisecond, (int)_interval.TotalMilliseconds);
            // CounterFinished is wired only when the caller asked for a timed measurement.
            if (_startTimedMeasurement != null)
            {
                CounterFinished = OnCounterFinished;
                _startTimedMeasurement?.Invoke(true);
            }
        }

        /// <summary>
        /// Restores Normal priority and reports the end of timing even when no timer was running.
        /// </summary>
        protected void StopTimer()
        {
            Process currentProcess = Process.GetCurrentProcess();
            currentProcess.PriorityBoostEnabled = false;
            currentProcess.PriorityClass = ProcessPriorityClass.Normal;

            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            _startTimedMeasurement?.Invoke(false);
        }

        #endregion

        #region ModbusValues

        /// <summary>
        /// Returns false without a master or with an empty queue; otherwise it logs the queue size
        /// and leaves the decision to the master's address queue check.
        /// </summary>
        public async Task<bool> IsModbusEnqueued()
        {
            if (_modbusMaster != null && _modbusMaster.GetQueueSize() > 0)
            {
                FileHelper.WriteToFile($"Size: {_modbusMaster.GetQueueSize()}", "TimeEvent (Queued Command)", $"{ConnectionModel.Name}_{ConnectionModel}");
                return await _modbusMaster.CheckAddressQueue();
            }

            return false;
        }

        protected async void InitModbusValues(bool busNames)
        {
            // The parser is built from the device description selected by Name, and
            // MakeModbusValues runs only after it exists.
            ModbusDeviceDescription dd = new ModbusDeviceDescription(false);
            _deviceParser = new DeviceJsonParser(dd.GetSelectedDevice(Name), Repo);
            await MakeModbusValues(busNames);
        }

        #endregion

        #region ConnectionCommands

        /// <summary>
        /// A running logging is stopped first. Clearing the master makes later SendCommand calls
        /// send nothing.
        /// </summary>
        public virtual void Disconnect()
        {
            // Exceptions raised by the state changes are swallowed, so Disconnect never throws.
            try
            {
                StoppLogging();
                DeviceState = CommandCommunication.Types.DeviceState.Disconnected;
                IsConnected = false;

                if (_modbusMaster != null)
                {
                    _modbusMaster = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on the thread pool. Because SendCommand is async void, the returned task ends once
        /// the first read has been handed on, and the outcome reaches the caller only through
        /// onSuccess or onError.
        /// </summary>
        public virtual Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            return Task.Run(() =>
          {
              DeviceState = CommandCommunication.Types.DeviceState.Connecting;

              _modbusMaster = _masterCreator.GetModbusMasterFor(ConnectionModel);
              if (_modbusMaster != null)
              {
                  // The master is initialised before the first command is sent.
                  _modbusMaster.Init();

                  // This first live-value read serves as the connection test: a response marks the
                  // device Connected, an error marks it Disconnected.
                  GetLiveValues((List<byte> data) =>
                  {
                      return Task.Run(() =>
                      {
                          DeviceState = CommandCommunication.Types.DeviceState.Connected;
                          IsConnected = true;
                          onSuccess?.Invoke(this);
                      });
                  }, (Exception ex) =>
                  {
                      DeviceState = CommandCommunication.Types.DeviceState.Disconnected;
                      onError?.Invoke(ex);
                  });
              }
              else
              {
                  IsConnected = false;
                  DeviceState = CommandCommunication.Types.DeviceState.Disconnected;
                  // A failed master lookup is reported as a plain Exception with no message.
                  onError?.Invoke(new Exception());
              }
          });
        }

        #endregion

        #region ModbusMaster

        /// <summary>
        /// The default maximum of 125 registers per request matches the Modbus limit for register
        /// reads; the default timeout is five minutes.
        /// </summary>
        protected async Task ReadFromServer(IEnumerable<IModbusValue> values, ICommandWithActions command, int? timeout_ms = null, bool saveData = true)
        {
            var ma = new ModbusAddressHelper(values, ConnectionModel.SlaveID, _deviceParser.Device?.MaxRegisterLength ?? 125, saveData)
            {
                OnSuccess = (List<byte> response) =>
                {
                    command.OnSuccess?.Invoke(response);
                },
                OnError = (Exception ex) =>
                {
                    command.OnError?.Invoke(ex);
                },
                TimeOutSpan = TimeSpan.FromMilliseconds(timeout_ms ?? TimeSpan.FromMinutes(5).TotalMilliseconds),
                MeasurementDate = MeasurementDate,
                Repo = Repo,
                ConnectionModel = ConnectionModel
            };
            // Request frames are built before the master receives the helper.
            await ma.MakeDataUnits();
            await (_modbusMaster?.ReadFromServer(ma) ?? Task.CompletedTask);
        }

        private async Task WriteToServer(IEnumerable<IModbusValue> values, ICommandWithActions command, int? timeout_ms, bool swapX4 = true)
        {
            // The default of 123 matches the Modbus limit for a multiple-register write, and write
            // results are never saved to the repository.
            var ma = new ModbusAddressHelper(values, ConnectionModel.SlaveID, _deviceParser.Device?.MaxRegisterLength ?? 123, false)
            {
                OnSuccess = (List<byte> response) =>
                {
                    command.OnSuccess?.Invoke(response);
                },
                OnError = (Exception ex) =>
                {
                    command.OnError?.Invoke(ex);
                },
                TimeOutSpan = TimeSpan.FromMilliseconds(timeout_ms ?? TimeSpan.FromMinutes(5).TotalMilliseconds),
                MeasurementDate = MeasurementDate,
                Repo = Repo,
                ConnectionModel = ConnectionModel
            };
            // With an empty or null payload no output frames are built, and the helper goes to the
            // master as it is.
            if (command.Payload?.Count > 0)
            {
                await ma.MakeOutputDataUnits(await GetUshorts(command.Payload.ToArray(), swapX4));
            }
            await (_modbusMaster?.WriteToServer(ma) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Packs bytes in pairs, first byte high, and pads an odd length with a zero; on a
        /// little-endian machine {0x12,0x34,0x56} becomes {0x1234,0x5600}.
        /// </summary>
        private Task<ushort[]> GetUshorts(byte[] data, bool swapX4 = true)
        {
            return Task.Run(() =>
            {
                List<SwapBytes> bytes = new List<SwapBytes>();
                for (int i = 0; i < data.Length; i = i + 2)
                {
                    bytes.Add(new SwapBytes(getByte(i), getByte(i + 1)));
                }

                ushort[] buffer = bytes.Select(s => s.UShort).ToArray();

                if (swapX4)
                {
                    SwapX4(buffer);
                }

                return buffer;

                byte getByte(int index)
                {
                    if (data?.Length > index)
                    {
                        return data[index];
                    }
                    else return 0;
                }
            });
        }

        /// <summary>
        /// Lays a ushort over its two bytes, so that on a little-endian machine Byte1 is the high
        /// byte.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct SwapBytes
        {
            [FieldOffset(0)]
            public byte Byte2;

            [FieldOffset(1)]
            public byte Byte1;

            [FieldOffset(0)]
            public ushort UShort;

            public SwapBytes(byte byte1, byte byte2)
            {
                // Zeroes all fields first so the struct is fully assigned before the two bytes are
                // set.
                this = new SwapBytes();
                Byte1 = byte1;
                Byte2 = byte2;
            }
        }

        /// <summary>
        /// Reverses the bytes of each 4-byte group: {0x1234,0x5678} becomes {0x7856,0x3412}. A
        /// trailing odd element is left alone. source must hold at least one element because
        /// &amp;source[0] indexes it, which holds here since WriteToServer calls it only with a
        /// non-empty payload.
        /// </summary>
        public static unsafe void SwapX4(ushort[] source)
        {
            fixed (ushort* pSource = &source[0])
            {
                ushort* pCurrent = pSource;
                // Length & ~1 rounds down to an even count, so the loop never reads past the last
                // full pair.
                ushort* pEnd = (ushort*)((long)pCurrent + (source.Length & ~1L) * sizeof(ushort));
                while (pCurrent < pEnd)
                {
                    *((int*)pCurrent) = (*pCurrent & 0xff) << 24 | (*pCurrent & 0xff00) << 8 | (*(pCurrent + 1) & 0xff) << 8 | (*(pCurrent + 1) & 0xff00) >> 8;
                    pCurrent += 2;
                }
            }
        }

        /// <summary>
        /// Runs as async void: the caller cannot await it, and an id found neither as LiveValues
        /// nor among the firmware addresses sends nothing and calls no callback.
        /// </summary>
        public async void SendCommand(ICommandWithActions command, int? timeout_ms = null)
        {
            if (command.CommandId == (ushort)EModbusCommandIDs.LiveValues)
            {
                await ReadFromServer(LiveValues, command, timeout_ms);
            }
            else
            {
                if (Firmwareupdate != null)
                {
                    var address = Firmwareupdate.Addresses.FirstOrDefault(d => d.Address == command.CommandId);
                    switch (address?.Command)
                    {
                        case DeleteFileCommand deleteFile:
                            // Delete and file-size payloads are sent with the 4-byte swap; the
                            // file name and the file content are written without it.
                            await WriteToServer(new[] { deleteFile }, command, timeout_ms);
                            break;

                        case WriteFilenameCommand writeFilename:
                            await WriteToServer(new[] { writeFilename }, command, timeout_ms, false);
                            break;

                        case WrittenBytesCommand writtenBytes:
                            // With a payload, WrittenBytes is written, for example to zero the
                            // counter; without one its value is read back and not saved.
                            await (command.Payload?.Count > 0 ? WriteToServer(new[] { writtenBytes }, command, timeout_ms) : ReadFromServer(new[] { writtenBytes }, command, timeout_ms, false));
                            break;

                        case WriteFileContentCommand writeFileContent:
                            await WriteToServer(new[] { writeFileContent }, command, timeout_ms, false);
                            break;

                        case WriteFileSizeCommand writeFileSize:
                            await WriteToServer(new[] { writeFileSize }, command, timeout_ms);
                            break;

                        case GetErrorsCommand getErrors:
                            await ReadFromServer(new[] { getErrors }, command, timeout_ms, false);
                            break;
                    }
                }
            }
        }

        public async Task CombineNames()
        {
            await MakeModbusValues(true);
        }

        /// <summary>
        /// Reads wait in the master's queue; the device holds no command of its own to reset.
        /// </summary>
        public void Reset()
        {
        }

        #endregion

        protected override string GetInitGraphToken() => InitModbusLiveSelectedValuesGraph;

        #region Events

        /// <summary>
        /// The tick is skipped while the master still has queued work, so requests do not pile up.
        /// </summary>
        protected virtual async void OnElapsedTimer(object state)
        {
            DateTime now = DateTime.Now;
            if (!await IsModbusEnqueued())
            {
                // When the protocol length is reached, the measurement is restarted; StoppLogging
                // disposes the timer first, so StartLogging can create a new one.
                if (_maxProtocolLengthReached?.Invoke(MeasurementDate.Date.Value) ?? false)
                {
                    StoppLogging();
                    StartLogging(_logInterval?.Invoke() ?? 1000);
                }
                else
                {
                    FileHelper.WriteToFile($"{Name} {_modbusMaster?.CurrentJob}, {now.Subtract(_previousTimeStamp)}", "TimerEvent", $"{ConnectionModel.Name}_{ConnectionModel}");

                    // The timeout keeps the answer ahead of the next tick. With a 1000 ms
                    // interval, a tick at .020 gets 979 ms; a tick at .990, which came before the
                    // second boundary, gives 1009 ms, which the next line caps at 1000.
                    var timeout = now.Millisecond < 500 ?
                        (int)(_interval.TotalMilliseconds - 1) - now.Millisecond :
                        (int)(_interval.TotalMilliseconds - 1 - now.Millisecond) + 1000;
                    GetLiveValues(timeout > _interval.TotalMilliseconds ? (int)_interval.TotalMilliseconds : timeout);
                }
            }

            //Try sync every second
            CheckTimer(now);
        }

        /// <summary>
        /// A late tick (gap larger than the interval) between .090 and .500 is pulled back: at .300
        /// with 1000 ms the due time is 699, so the next tick lands near .999. An early tick
        /// between .500 and .910 is pushed forward: at .600 the due time is 1399. The first tick is
        /// always treated as late, since the timestamp starts at its default.
        /// </summary>
        private Task CheckTimer(DateTime now)
        {
            return Task.Run(() =>
            {
                if (now.Subtract(_previousTimeStamp) > _interval) //TimerEvent late
                {
                    if (now.Millisecond > 90 && now.Millisecond < 500)
                    {
                        var to = (int)(_interval.TotalMilliseconds - 1 - now.Millisecond);
                        _timer.Change(to, (int)_interval.TotalMilliseconds);
                        FileHelper.WriteToFile($"Timer reset: {to}, Diff: {now.Subtract(_previousTimeStamp)}, Interval: {_interval.TotalMilliseconds}, {_modbusMaster?.CurrentJob}", "Timer Corr",
                            $"{ConnectionModel.Name}_{ConnectionModel}");
                    }
                }
                else //TimerEvent early
                {
                    if (now.Millisecond < 910 && now.Millisecond >= 500)
                    {
                        var to = (int)(_interval.TotalMilliseconds - 1 - now.Millisecond + 1000);
                        _timer.Change(to, (int)_interval.TotalMilliseconds);
                        FileHelper.WriteToFile($"Timer reset: {to}, Diff: {now.Subtract(_previousTimeStamp)}, Interval: {_interval.TotalMilliseconds}, {_modbusMaster?.CurrentJob}", "Timer Corr",
                            $"{ConnectionModel.Name}_{ConnectionModel}");
                    }
                }
                // Updated on every tick, whether or not the timer was changed.
                _previousTimeStamp = now;
            });
        }

        /// <summary>
        /// Records in the timer log that the current job was skipped.
        /// </summary>
        protected virtual void OnSkippedTimer(object source, EventArgs e)
        {
            FileHelper.WriteToFile($"{Name} {_modbusMaster.CurrentJob} skipped", "TimerEvent", $"{ConnectionModel.Name}_{ConnectionModel}");
        }

        /// <summary>
        /// Records in the timer log that the current job was stopped.
        /// </summary>
        protected virtual void OnStoppedTimer(object source, EventArgs e)
        {
            FileHelper.WriteToFile($"{Name} {_modbusMaster.CurrentJob} stopped", "TimerEvent", $"{ConnectionModel.Name}_{ConnectionModel}");
        }

        /// <summary>
        /// Exceptions from the graph update or the subscribers are swallowed, so one bad read does
        /// not end the polling.
        /// </summary>
        public override Task OnLiveValueSuccess(List<byte> response)
        {
            return Task.Run(() =>
            {
                try
                {
                    NoDataReceived = false;
                    // Graph values are sent only while the device has focus, and under a lock on
                    // the device.
                    lock (this)
                    {
                        if (HasFocus)
                        {
                            Messenger.Default.Send(GraphValues, UpdateModbusLiveSelectedValuesGraph);
                        }
                    }
                    LiveValuesReceived?.Invoke(response);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Reads the first four response bytes as a register address in machine byte order to find
        /// which step just finished, then sends the next one: file name, then delete, then zero the
        /// written-bytes counter, then content, then size. Responses shorter than four bytes end
        /// the chain.
        /// </summary>
        public Task OnUpdateSuccess(List<byte> response)
        {
            if (response?.Count >= 4)
            {
                int address = BitConverter.ToInt32(response.ToArray(), 0);
                var addressValue = Firmwareupdate.Addresses.FirstOrDefault(addr => addr.Address == address);

                switch (addressValue.Command)
                {
                    case WriteFilenameCommand writeFilename:
                        SetModbusValues(Firmwareupdate.DeleteFile.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.CmdDeleteFile);
                        break;

                    case DeleteFileCommand deleteFile:
                        SetModbusValues(Firmwareupdate.WrittenBytes.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.CmdSetZero);
                        break;

                    case WrittenBytesCommand writtenBytes:
                        SetModbusValues(Firmwareupdate.WriteFileContent.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.FileContent);
                        break;

                    case WriteFileContentCommand writeFileContent:
                        SetModbusValues(Firmwareupdate.WriteFileSize.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.FileSize);
                        break;

                    case WriteFileSizeCommand writeFileSize:
                        // After the size is written, the written-bytes counter is read back
                        // instead of written.
                        Firmwareupdate.File_Written();
                        SetModbusValues(Firmwareupdate.WrittenBytes.First().StartAddress, OnWrittenBytesSuccess, OnError, null);
                        break;

                    default:
                        break;
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Done writing: check for errors. Still counting: wait 250 ms, blocking this thread, and
        /// read again. Rewrite allowed: resend the content. Otherwise: end the update with a
        /// message.
        /// </summary>
        private Task OnWrittenBytesSuccess(List<byte> response)
        {
            if (Firmwareupdate.HasWritten)
            {
                SetModbusValues(Firmwareupdate.GetErrors.First().StartAddress, OnGetErrorSuccess, OnError, null);
            }
            else if (Firmwareupdate.RecheckWrittenBytes)
            {
                Task.Delay(250).Wait();
                SetModbusValues(Firmwareupdate.WrittenBytes.First().StartAddress, OnWrittenBytesSuccess, OnError, null);
            }
            else if (Firmwareupdate.File_Rewrite())
            {
                SetModbusValues(Firmwareupdate.WriteFileContent.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.FileContent);
            }
            else
            {
                FinishUpdate("Something went wrong!");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Without errors, DoCheckNext decides what follows: the next file part during transfer, or
        /// the final message after the update command. If it is null, the chain stops here.
        /// </summary>
        private Task OnGetErrorSuccess(List<byte> response)
        {
            if (!Firmwareupdate.HasErrors)
            {
                DoCheckNext?.Invoke("Firmware updated successfully!");
            }
            else
            {
                FinishUpdate(Firmwareupdate.ErrorMessage);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The string argument is not read; it only matches the CheckNext shape.
        /// </summary>
        private void CheckNextFileContent(string b)
        {
            if (Firmwareupdate.File_NextPart())
            {
                SetModbusValues(Firmwareupdate.WriteFileContent.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.FileContent);
            }
            else
            {
                if (System.Windows.MessageBox.Show("File transfered successfully!\nStart update?", "Firmware update", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.ServiceNotification) == MessageBoxResult.Yes)
                {
                    // The update-file command goes to the delete-file address, and its success
                    // triggers the final error check.
                    SetModbusValues(Firmwareupdate.DeleteFile.First().StartAddress, OnUpdateFinishedSuccess, OnError, Firmwareupdate.CmdUpdateFile);
                }
                else
                {
                    FinishUpdate();
                }
            }
        }

        /// <summary>
        /// Ends the update in every outcome: it clears the next step, shows any message, returns to
        /// Connected and resets the update data.
        /// </summary>
        private void FinishUpdate(string message = null)
        {
            DoCheckNext = null;
            if (!string.IsNullOrWhiteSpace(message))
            {
                System.Windows.MessageBox.Show(message, "Firmware update", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
            DeviceState = CommandCommunication.Types.DeviceState.Connected;
            Firmwareupdate.Reset();
        }

        /// <summary>
        /// Pointing DoCheckNext at FinishUpdate makes the passing error check show its success
        /// message and end the update.
        /// </summary>
        private Task OnUpdateFinishedSuccess(List<byte> b)
        {
            DoCheckNext = FinishUpdate;
            SetModbusValues(Firmwareupdate.GetErrors.First().StartAddress, OnGetErrorSuccess, OnError, null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Serves both live-value reads and firmware steps. ModbusErrors is changed on the UI
        /// thread because it may be bound to the view.
        /// </summary>
        protected void OnError(Exception ex)
        {
            if (ex is ModbusNoDataException noDataException)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => ModbusErrors.Add(new ModbusError(noDataException.Message, noDataException.RequestDate, noDataException.CurrentDate)));
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => ModbusErrors.Add(new ModbusError(ex.Message)));
            }

            FileHelper.WriteToFile($"{ex}", "ErrorEvent", $"{ConnectionModel.Name}_{ConnectionModel}");
            NoDataReceived = true;
        }

        /// <summary>
        /// Ending a timed measurement stops the logging.
        /// </summary>
        protected void OnCounterFinished(TimeSpan obj) => StoppLogging();

        #endregion Events

        #region Implement ModbusDevice Interface

        /// <summary>
        /// Each get builds a new command, which only raises Disconnected; the device does not
        /// disconnect itself here.
        /// </summary>
        public ICommand DisconnectCommand { get => new RelayCommand(() => { Disconnected?.Invoke(this, EventArgs.Empty); }); }

        public ICommand FirmwareupdateCommand
        {
            get => new RelayCommand(() =>
            {
                var openFileDialog = new OpenFileDialog()
                {
                    DefaultExt = "fwb",
                    CheckFileExists = true,
                    ReadOnlyChecked = true,
                    Filter = "Firmware-Files|*.fwb"
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    try
                    {
                        // The update starts only when the file is accepted; exceptions from
                        // SetFile or the first send end it with their message.
                        if (Firmwareupdate.SetFile(openFileDialog.FileName))
                        {
                            DeviceState = CommandCommunication.Types.DeviceState.Updating;
                            // While file parts are being sent, each passing error check moves on
                            // to the next part.
                            DoCheckNext = CheckNextFileContent;
                            SetModbusValues(Firmwareupdate.WriteFilename.First().StartAddress, OnUpdateSuccess, OnError, Firmwareupdate.Filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        FinishUpdate(ex.Message);
                    }
                }
            });
        }

        public ICommand CancelUpdateCommand
        {
            // Ends the update locally through FinishUpdate with a cancel message.
            get => new RelayCommand(() => FinishUpdate("User canceled!"));
        }

        #endregion Implement ModbusDevice Interface

        /// <summary>
        /// Two devices are equal when they share the connection model and the DeviceID.
        /// </summary>
        public virtual bool Equals(IMRUDeviceModel other)
        {
            return other is BaseLiveModbusDevice other2 && other2.ConnectionModel.Equals(ConnectionModel) && other2.DeviceID == DeviceID;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares.
        /// </summary>
        public override int GetHashCode() => (ConnectionModel, DeviceID).GetHashCode();

        /// <summary>
        /// Logging is stopped and the connection dropped before base disposal; the flag is set even
        /// for finalizer-style calls, so cleanup runs at most once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    StoppLogging();
                    Disconnect();
                    base.Dispose(disposing);
                }
                _isDisposed = true;
            }
        }
    }
}
