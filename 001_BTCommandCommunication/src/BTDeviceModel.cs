/*
 * Manages one classic Bluetooth RFCOMM link to a device and runs a single request/response command
 * exchange over it. Connect first disconnects on the UI dispatcher. A worker then takes a static
 * lock, pairs if needed and starts an asynchronous connect. The connect callback opens the network
 * stream and starts a dedicated receive thread. SendCommand wraps a command in a data helper and
 * writes its bytes; the DidSend flag then lets the receive loop read replies, which the helper
 * judges complete, busy (causing a resend) or neither. State changes, callbacks and events are all
 * raised through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using GalaSoft.MvvmLight.Command;
using Tools.Interfaces;
using GalaSoft.MvvmLight.Ioc;

namespace BTCommandCommunication.Classic
{
    public class BTDeviceModel : ObservableObject, IMRUDeviceModel, IDisposable
    {
        private readonly BluetoothDeviceInfo _deviceInfo;
        private BluetoothEndPoint _endPoint;
        private BluetoothClient _client;
        /// <summary>
        /// Fixed PIN, used only when DoPair does not find the device among the discovered devices.
        /// </summary>
        private static readonly string PAIRING_PIN_1 = "0000";
        private NetworkStream _networkStream;
        /// <summary>
        /// Backing field for DidSend: true from writing a command until its exchange ends, which
        /// gates reading and blocks new commands.
        /// </summary>
        private bool _didSend;
        /// <summary>
        /// Holds the current command's data; null means no exchange is in progress, and
        /// ReceivedBytes then only clears DidSend.
        /// </summary>
        private Helper.BTDataHelper _dataHelper;
        private bool _disposed;
        /// <summary>
        /// Stored by DoConnect because the Connected callback receives only the IAsyncResult and
        /// needs them to report the outcome.
        /// </summary>
        private Action<IMRUDeviceModel> _onSuccess;
        private Action<Exception> _onError;
        private Thread _receiveThread;
        private DeviceState _deviceState;
        private ICommand _disconnectCommand;
        private bool _hasFocus;

        /// <summary>
        /// Static, so connection attempts are serialized across all instances, not just within this
        /// one.
        /// </summary>
        private static readonly object locker = new object();

        public event Action SendCommandFinished;

        public event EventHandler Disconnected;

        public event Action<DeviceState> DeviceStateChanged;

        public event Action DeviceResend;

        private bool DidSend
        {
            get => _didSend;
            set
            {
                // The counter resets only on a real change, so each new send and each ended
                // exchange start counting unanswered reads from zero, while a resend keeps the
                // count.
                if (value != _didSend)
                {
                    _didSend = value;
                    ReceiveCounter = 0;
                }
            }
        }

        /// <summary>
        /// Counts read cycles whose data was neither complete nor busy; past 15 the exchange is
        /// dropped.
        /// </summary>
        private int ReceiveCounter { get; set; }

        /// <summary>
        /// Falls back to a translated unknown-device text taken from the IoC container.
        /// </summary>
        public string Name => _deviceInfo?.DeviceName ?? SimpleIoc.Default.GetInstance<ITranslate>().UnknownDevice;

        /// <summary>
        /// Needs both a connected client and an opened stream, so it stays false until the
        /// Connected callback has set the stream.
        /// </summary>
        public bool IsConnected => (_client?.Connected ?? false) && _networkStream != null;

        public ConnectionType ConnectionType => ConnectionType.eBt;

        public string ConnectionDescription => ConnectionType.ToString();

        public DeviceState DeviceState
        {
            get => _deviceState;
            set
            {
                // Set returns true only when the value really changes, so DeviceStateChanged fires
                // once per change.
                if (Set(ref _deviceState, value))
                {
                    DeviceStateChanged?.Invoke(_deviceState);
                }
            }
        }

        public BTDeviceModel(BluetoothDeviceInfo deviceInfo)
        {
            DidSend = false;
            _deviceInfo = deviceInfo;
            _networkStream = null;
        }

        public Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Disconnect();
                DeviceState = DeviceState.Connecting;
            });

            // The returned task ends once the connect attempt has been started, not when it
            // finishes; the outcome arrives through the callbacks.
            return Task.Run(
                () =>
                {
                    DoConnect(onSuccess, onError);
                });
        }

        private void DoConnect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            try
            {
                lock (locker)
                {
                    var btAddress = _deviceInfo.DeviceAddress;
                    // Targets the RFCOMM service at the device's address.
                    _endPoint = new BluetoothEndPoint(btAddress, BluetoothService.RFCommProtocol);
                    _client = new BluetoothClient();
                    _onSuccess = onSuccess;
                    _onError = onError;
                    // A connection is attempted for a device that is already paired or that pairs
                    // now. Otherwise the error callback is invoked.
                    if (_deviceInfo.Authenticated || DoPair())
                    {
                        // Connected runs when the attempt completes; the device info is passed as
                        // the async state.
                        _client?.BeginConnect(_endPoint, Connected, _deviceInfo);
                    }
                    else
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            DeviceState = DeviceState.Disconnected;
                            onError?.Invoke(new Exception("Not paired"));
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from pairing or creating the client, is reported as
                // Disconnected plus the error callback on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    DeviceState = DeviceState.Disconnected;
                    onError?.Invoke(ex);
                });
            }
        }

        private bool DoPair()
        {
            // The device counts as paired if it appears in the discovery result (compared with
            // Equals); otherwise a pair request with the fixed PIN is sent and its result is
            // returned.
            var possibleDevices = _client.DiscoverDevices(255, true, true, false, true);
            var found = false;
            for (var index = 0; index < possibleDevices.Length; index++)
            {
                var theDevice = possibleDevices[index];
                if (_deviceInfo.Equals(theDevice))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                found = BluetoothSecurity.PairRequest(_deviceInfo.DeviceAddress, PAIRING_PIN_1);
                return found;
            }
            else
            {
                return true;
            }
        }

        private void Connected(IAsyncResult result)
        {
            if (result.IsCompleted)
            {
                // A client that was cleared or failed to connect is reported as "Not connected".
                if (_client != null && _client.Connected)
                {
                    _networkStream = _client.GetStream();
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        DeviceState = DeviceState.Idle;
                        _onSuccess.Invoke(this);
                    });
                    // Reading runs on its own thread, started only after the stream is set, so
                    // IsConnected is already true when the loop first checks it.
                    _receiveThread = new Thread(ReceiveResponses) { Name = "ReceiveThread" };
                    _receiveThread.Start();
                }
                else
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        DeviceState = DeviceState.Disconnected;
                        _onError.Invoke(new Exception("Not connected"));
                    });
                }
            }
        }

        /// <summary>
        /// Created lazily on first access; the disconnect is routed through the UI dispatcher.
        /// </summary>
        public ICommand DisconnectCommand => _disconnectCommand ?? (_disconnectCommand = new RelayCommand(
                                                                        () => DispatcherHelper.CheckBeginInvokeOnUI(Disconnect)));

        public bool HasFocus
        {
            get => _hasFocus;
            set
            {
                if (Set(ref _hasFocus, value))
                {
                    // Every focus change, in either direction, clears IsInitialStateSet.
                    IsInitialStateSet = false;
                }
            }
        }

        public bool IsInitialStateSet { get; set; }


        private void CloseStream()
        {
            if (_networkStream != null)
            {
                _networkStream.Flush();
                _networkStream.Close();
                // Nulling the field makes IsConnected false, which ends the receive loop.
                _networkStream = null;
            }
        }

        private void CloseClient()
        {
            var isClientConnected = _client?.Connected;
            // The client is closed and disposed only while connected; a client that is not
            // connected stays referenced.
            if (isClientConnected.Value)
            {
                _client?.Client.Close();
                _client?.Dispose();
                _client = null;
            }
        }

        public void Disconnect()
        {
            try
            {
                // The stream is closed before the client; the Disconnected event is raised before
                // the state changes.
                CloseStream();
                CloseClient();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                    DeviceState = DeviceState.Disconnected;
                });
            }
            catch
            {
                // If closing throws, the stream and client are disposed without raising
                // Disconnected or changing the state.
                _networkStream?.Dispose();
                _networkStream = null;
                _client?.Dispose();
            }
            // The endpoint is cleared on both the normal and the failing path.
            _endPoint = null;
        }


        private async void ReceiveResponses()
        {
            try
            {
                // The loop runs until dispose or until the link drops, reading only while a
                // command awaits its response.
                while (!_disposed && IsConnected)
                {
                    if (DidSend)
                    {
                        var data = await ReceiveBytes();
                        ReceivedBytes(data);
                    }
                }
            }
            catch (Exception)
            {
                // A failed read disconnects through the UI dispatcher.
                DispatcherHelper.CheckBeginInvokeOnUI(Disconnect);
            }
        }

        private void ReceivedBytes(byte[] data)
        {
            if (_dataHelper == null)
            {
                DidSend = false;
                return;
            }

            // Complete data ends the exchange and raises SendCommandFinished; a busy helper raises
            // DeviceResend and writes the same data again (DidSend is already true, so the counter
            // is kept); empty or other data only counts.
            if (data != null && data != null && data.Length != 0 && _dataHelper.IsResponseComplete(data))
            {
                DidSend = false;
                _dataHelper = null;
                DispatcherHelper.CheckBeginInvokeOnUI(()
                    => SendCommandFinished?.Invoke());
            }
            else if (_dataHelper.IsBusy)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(()
                    => DeviceResend?.Invoke());
                Send();
            }
            else
            {
                ReceiveCounter++;
                // After 16 consecutive reads that are neither complete nor busy, the counter
                // reaches 16, which exceeds 15, so the exchange is abandoned and SendCommand
                // accepts a new command.
                if (ReceiveCounter > 15)
                {
                    DidSend = false;
                    _dataHelper = null;
                }
            }
        }

        private async Task<byte[]> ReceiveBytes()
        {
            // At most 1024 bytes are gathered per call; ReadWholeArray fills the buffer until no
            // more data is available or it is full.
            var buffer = new byte[1024];
            var receivedBytes = 0;
            var received = new List<byte>();
            try
            {
                receivedBytes = await ReadWholeArray(_networkStream, buffer);
                received = new List<byte>(buffer);
                var dataStr = "IN BLT:  ";
                foreach (var b in received.GetRange(0, receivedBytes))
                {
                    dataStr += $"{b:X2} ";
                }
            }
            catch (Exception)
            {
                // A failed read reaches the receive loop, which disconnects.
                throw;
            }

            // Only the filled prefix is returned, so a read that got nothing yields an empty
            // array.
            return received.GetRange(0, receivedBytes).ToArray();
        }

        public void SendCommand(ICommandWithActions command, int? timeout_ms = null)
        {
            // Ignored while an earlier exchange is pending or when the command is null.
            if (!DidSend && command != null)
            {
                _dataHelper = new Helper.BTDataHelper(command);
                Send();
            }
        }

        public void Reset()
        {
            // Abandons any pending exchange so that the next SendCommand is accepted.
            DidSend = false;
            _dataHelper = null;
        }

        private void Send()
        {
            SendBytes(_dataHelper.GetData());
            // DidSend is set after the write has started, so the receive loop begins reading for
            // this command; the resend path also comes through here.
            DidSend = true;
        }

        private void SendBytes(IList<byte> bytes)
        {
            lock (this)
            {
                if (!IsConnected)
                {
                    return;
                }
                if (_networkStream.CanWrite)
                {
                    var dataStr = "OUT BLT: ";
                    foreach (var b in bytes)
                    {
                        dataStr += $"{b:X2} ";
                    }
                    // The write is not awaited, so the lock covers only starting it.
                    _networkStream.WriteAsync(bytes.ToArray(), 0, bytes.Count);
                }
            }
        }

        public static async Task<int> ReadWholeArray(NetworkStream stream, byte[] data)
        {
            var received = 0;  // how many bytes were read on last call to Read
            var offset = 0; // position in receiving buffer
            var remaining = data.Length;  // how many bytes are yet to be read
            // The first pause gives the reply time to arrive; if no data is available after it,
            // the method returns 0.
            await Task.Delay(150);
            if (stream != null && stream.CanRead)
            {
                while (stream.DataAvailable && remaining > 0)
                {
                    try
                    {
                        // The token cancels 200 ms after creation, and the 150 ms pause runs
                        // inside that window, leaving the read about 50 ms.
                        using(var cts = new CancellationTokenSource(200))
                        {
                            await Task.Delay(150);
                            received = await stream.ReadAsync(data, offset, remaining, cts.Token);
                        }
                    }
                    catch (Exception)
                    {
                        received = 0;
                    }
                    // Each pass advances the offset by the bytes just read. When a read throws,
                    // nothing is added, so the offset and the remaining count stay where they
                    // were.
                    offset += received;
                    remaining = data.Length - offset;
                }
            }

            // The running total of all reads is returned. If a first read returns 10 bytes and a
            // second returns 4, the caller gets 14.
            return offset;
        }

        public Task CombineNames()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing; setting _disposed also ends the receive loop.
            if (!_disposed)
            {
                if (disposing)
                {
                    Disconnect();
                }

                _disposed = true;
            }
        }
    }
}
