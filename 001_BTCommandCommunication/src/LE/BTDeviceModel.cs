/*
 * Wraps a Bluetooth LE device from the InTheHand library as an IMRUDeviceModel so it can appear in
 * device lists beside the other connection kinds. Name is read from the wrapped device on every
 * access, while IsConnected is fixed at false. Connect never succeeds: it sets the state, hands a
 * NotSupportedException to onError and returns an already completed task, so an awaiting caller
 * resumes at once without onSuccess having run.
 */
using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using InTheHand.Bluetooth;
using System;
using System.Threading.Tasks;

namespace BTCommandCommunication.LE
{
    /// <summary>
    /// A Bluetooth LE device the search found. It is listed with its name, but the program has no
    /// LE transport for the DADEx commands: connecting reports that, and commands are not sent.
    /// </summary>
    public class BTDeviceModel : ObservableObject, IMRUDeviceModel
    {
        private readonly BluetoothDevice _device;
        private DeviceState _deviceState;

        public BTDeviceModel(BluetoothDevice device)
        {
            _device = device;
        }

        public event EventHandler Disconnected;

        public event Action SendCommandFinished;

        public event Action DeviceResend;

        public event Action<DeviceState> DeviceStateChanged;

        public string Name => _device.Name;

        public bool IsConnected => false;

        public ConnectionType ConnectionType => ConnectionType.eBt;

        /// <summary>
        /// Gives the enum name, eBt.
        /// </summary>
        public string ConnectionDescription => ConnectionType.ToString();

        public DeviceState DeviceState
        {
            get => _deviceState;
            set
            {
                // MvvmLight's Set raises PropertyChanged and returns true only when the value
                // changes, so DeviceStateChanged fires once per real change and not on repeated
                // equal assignments.
                if (Set(ref _deviceState, value))
                {
                    DeviceStateChanged?.Invoke(_deviceState);
                }
            }
        }

        public bool HasFocus { get; set; }

        public bool IsInitialStateSet { get; set; }

        public Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            DeviceState = DeviceState.NotConnected;
            onError?.Invoke(new NotSupportedException("Bluetooth LE devices cannot be connected"));
            return Task.CompletedTask;
        }

        public void Disconnect()
        {
        }

        public void Reset()
        {
        }

        public void SendCommand(ICommandWithActions command, int? timeout_ms = null)
        {
        }

        public Task CombineNames()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
