/*
 * Wraps one HID device as a connectable model that sends a command in output-report chunks and
 * polls for its answers. Connect opens a handle on a background task and starts a dedicated
 * receive thread. SendCommand builds a HIDDataHelper, and Send writes its chunks and then sets
 * _didSend, which lets the receive loop read one input report. Each report read clears _didSend
 * and is classed by the helper as complete, busy, waiting or a write command, which leads to
 * SendCommandFinished or to another Send. Handle access is serialised with lock(this) and sending
 * with a semaphore.
 */
using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using HIDCommandCommunication.Helper;
using Microsoft.Win32.SafeHandles;
using SELROVIA.Generic.Hid;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace HIDCommandCommunication
{
    public class HIDDeviceModel : ObservableObject, IMRUDeviceModel, IDisposable, IEquatable<IMRUDeviceModel>
    {
        #region Events

        public event EventHandler Disconnected;

        public event Action SendCommandFinished;

        public event Action<DeviceState> DeviceStateChanged;

        public event Action DeviceResend;

        #endregion

        #region Fields

        private readonly HidDevice _device;

        private SafeFileHandle _handle;

        private Thread _receiveThread;

        private HIDDataHelper _dataHelper;

        /// <summary>
        /// Handshake flag between Send and the receive loop: true means the chunks went out and a
        /// reply is expected. The loop reads only while it is true, and Send writes only while it
        /// is false.
        /// </summary>
        private bool _didSend;

        /// <summary>
        /// Lets only one Send run at a time, because resends started from the receive thread can
        /// overlap a SendCommand.
        /// </summary>
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        private DeviceState _deviceState;

        private bool _hasFocus;

        #endregion

        #region Constructors

        public HIDDeviceModel(HidDevice device)
        {
            _didSend = false;

            _device = device;
        }

        ~HIDDeviceModel()
        {
            Dispose(false);
        }

        #endregion

        #region Properties

        public bool IsConnected
        {
            // Disconnect closes and nulls the handle, which makes this false and ends the receive
            // loop.
            get { return _handle != null && !_handle.IsInvalid; }
        }

        public string Name
        {
            get { return _device.ProductName; }
        }

        public string DevicePathName
        {
            get { return _device.DevicePathName; }
        }

        public ConnectionType ConnectionType
        {
            get { return ConnectionType.USB; }
        }

        public string ConnectionDescription
        {
            get { return ConnectionType.ToString(); }
        }

        public bool IsInitialStateSet
        {
            get; set;
        }

        public DeviceState DeviceState
        {
            get { return _deviceState; }
            set
            {
                // Set returns false for an unchanged value, so DeviceStateChanged fires only on a
                // real transition; it runs on the thread that assigns the state, often the connect
                // task or the receive thread.
                if (Set(ref _deviceState, value))
                {
                    DeviceStateChanged?.Invoke(_deviceState);
                }
            }
        }

        public bool HasFocus
        {
            get { return _hasFocus; }
            set
            {
                // Any change of focus, whether gained or lost, marks the initial state as not yet
                // set.
                if (Set(ref _hasFocus, value))
                {
                    IsInitialStateSet = false;
                }
            }
        }

        #endregion

        #region Connect/Disconnect

        public Task Connect(
            Action<IMRUDeviceModel> onSuccess,
            Action<Exception> onError)
        {
            // Any open handle is closed first, raising Disconnected, before the state moves to
            // Connecting.
            Disconnect();

            DeviceState = DeviceState.Connecting;

            return DoConnectAsync(
                onSuccess,
                onError);
        }

        public Task DoConnectAsync(
            Action<IMRUDeviceModel> onSuccess,
            Action<Exception> onError)
        {
            return Task.Run(() =>
            {
                lock (this)
                {
                    // The lock keeps SendBytes and ReceiveBytes off the handle while it is being
                    // replaced.
                    _handle = _device.OpenHandle(_device.DevicePathName, true);
                    if (_handle != null)
                    {
                        // Flush initial data on queue (if there's any)
                        _device.FlushQueue(_handle);
                    }

                    if (IsConnected)
                    {
                        // onSuccess is posted to the UI thread, while the state change and the
                        // start of the receive thread happen here on the task thread.
                        DispatcherHelper.CheckBeginInvokeOnUI(
                            () => onSuccess?.Invoke(this));

                        DeviceState = DeviceState.Connected;

                        _receiveThread = new Thread(ReceiveResponses);
                        _receiveThread.Start();
                    }
                    else
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(
                            () =>
                                onError?.Invoke(
                                    new Exception("Handle invalid")));
                        DeviceState = DeviceState.Disconnected;
                    }
                }
            });
        }

        public void Disconnect()
        {
            lock (this)
            {
                if (IsConnected)
                {
                    _handle?.Close();
                    _handle = null;

                    DispatcherHelper.CheckBeginInvokeOnUI(
                        () => Disconnected?.Invoke(this, EventArgs.Empty));
                }

                // The state is set to Disconnected even when no handle was open.
                DeviceState = DeviceState.Disconnected;
            }
        }

        #endregion

        #region Receiving

        private List<byte> ReceiveBytes()
        {
            byte[] res = new byte[_device.Capabilities.InputReportByteLength];
            lock (this)
            {
                // A null result means either there is no handle or the read failed;
                // ReceiveResponses disconnects in both cases.
                if (_handle == null ||
                    !_device.GetInputReportViaControlTransfer(_handle, ref res))
                    return null;
            }
            return new List<byte>(res);
        }

        private void ReceiveResponses()
        {
            try
            {
                while (!_disposed && IsConnected)
                {
                    // Receive data
                    lock (this)
                    {
                        // Until Send has finished writing, each pass sleeps 20 ms while still
                        // holding the lock, so a concurrent SendBytes or Disconnect can wait up to
                        // that long.
                        if (!_didSend)
                        {
                            Task.Delay(20).Wait();
                            continue;
                        }

                        List<byte> data = ReceiveBytes();
                        if (data != null)
                        {
                            // Cleared before the data is handled, so a resend started below passes
                            // Send's check and writes again.
                            _didSend = false;

                            ReceivedBytes(data);
                        }
                        else
                        {
                            // A failed read disconnects the model, which ends this loop.
                            Disconnect();
                        }
                    }
                }
            }
            catch (Exception) // zB ObjectDisposedException
            {
                Disconnect();
            }
        }

        /// <summary>
        /// The checks run in a fixed order: a complete response wins over busy, busy over waiting,
        /// and a write command triggers a resend only when none of those applied. Without a helper
        /// the data is ignored.
        /// </summary>
        private void ReceivedBytes(List<byte> data)
        {
            if (_dataHelper != null)
            {
                if (_dataHelper.IsResponseComplete(data))
                {
                    DoComplete();
                    return;
                }

                if (_dataHelper.IsBusy)
                {
                    DoResend();
                    return;
                }

                if (_dataHelper.IsWaiting)
                {
                    DoWait();
                    return;
                }

                if (_dataHelper.IsWriteCommand(data))
                {
                    DoResend();
                }
            }
        }


        private void DoComplete()
        {
            SendCommandFinished?.Invoke();
        }

        /// <summary>
        /// As async void, the call returns to the receive loop at the first await, so the loop can
        /// release its lock before Send's delayed writes need it in SendBytes.
        /// </summary>
        private async void DoResend()
        {
            DeviceResend?.Invoke();

            await Task.Delay(50);

            await Send();
        }

        private async void DoWait()
        {
            DeviceResend?.Invoke();

            await Task.Delay(50);


            await Send();
        }

        #endregion

        #region Sending

        public async void SendCommand(
            ICommandWithActions command,
            int? timeout_ms = null)
        {
            // Chunks hold at most OutputReportByteLength − 1 bytes; for example, a report length
            // of 65 gives 64-byte chunks. Replacing _dataHelper also makes any later resend use
            // this command.
            _dataHelper = new HIDDataHelper(
                command,
                _device.Capabilities.OutputReportByteLength - 1);
            DeviceResend?.Invoke();

            await Send();
        }

        private async Task Send()
        {
            await _sendLock.WaitAsync();
            try
            {
                // Nothing is written while a reply to the previous write is still outstanding;
                // that reply is then classified with the helper current at the time.
                if (!_didSend)
                {
                    // The local copy keeps one helper for the whole chunk loop, even if
                    // SendCommand replaces _dataHelper meanwhile.
                    var helper = _dataHelper;
                    var bytes = helper.GetNextData();
                    while (bytes != null)
                    {
                        await Task.Delay(20);

                        SendBytes(bytes);

                        await Task.Delay(20);
                        bytes = helper.GetNextData();
                    }

                    await Task.Delay(50);
                    // This is set only after the final 50 ms pause, and only then does the receive
                    // loop start reading.
                    _didSend = true;
                }
            }
            finally
            {
                _sendLock.Release();
            }
        }

        private void SendBytes(IList<byte> bytes)
        {
            lock (this)
            {
                if (_handle == null)
                    return;

                // Input reports queued so far are discarded before each write, so the next read
                // does not return an earlier report.
                _device.FlushQueue(_handle);

                // A zero-filled buffer of full report length; the chunk is copied to its start.
                // For example, 10 bytes in a 65-byte report leave 55 trailing zeros.
                byte[] data = new byte[_device.Capabilities.OutputReportByteLength];
                Array.Copy(bytes.ToArray(), data, bytes.Count);

                _device.SendOutputReportViaControlTransfer(_handle, data);
            }
        }

        #endregion

        #region Reset

        public void Reset()
        {
        }

        #endregion

        #region IMRUDeviceModel implementation

        public ICommand DisconnectCommand
        {
            get { return null; }
        }

        /// <summary>
        /// Equality is by product name and connection type only, and the type is always USB here,
        /// so two attached devices with the same name compare equal; HIDDeviceCollection matches by
        /// path and by reference instead.
        /// </summary>
        public bool Equals(IMRUDeviceModel other)
        {
            HIDDeviceModel otherDeviceModel = other as HIDDeviceModel;
            if (otherDeviceModel == null)
            {
                return false;
            }
            return
                otherDeviceModel.Name == Name &&
                otherDeviceModel.ConnectionType == ConnectionType;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, so equal models share a hash.
            return (Name, ConnectionType).GetHashCode();
        }

        #endregion

        #region IDisposable

        protected bool _disposed = false;

        /// <summary>
        /// Only the disposing path disconnects; from the finalizer the flag is just set. The flag
        /// also ends the receive loop on its next check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Disconnect();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        public Task CombineNames()
        {
            throw new NotImplementedException();
        }

        [Conditional("DEBUG")]
        public static void DebugOutput(IList<byte> bytes, string category)
        {
            Task.Run(() =>
            {
                string.Join(" ", bytes.Select(b => $"{b:X2}"));
            });
        }

    }
}
