using CommandCommunication.Types;
using System;
using System.Threading.Tasks;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// A device the program is connected to (Bluetooth, USB HID, Modbus, MQTT), which takes one
    /// command at a time.
    /// </summary>
    public interface IMRUDeviceModel : IDisposable
    {
        event EventHandler Disconnected;

        event Action SendCommandFinished;

        event Action DeviceResend;

        event Action<DeviceState> DeviceStateChanged;

        string Name { get; }

        bool IsConnected { get; }

        ConnectionType ConnectionType { get; }

        string ConnectionDescription { get; }

        DeviceState DeviceState { get; set; }

        bool HasFocus { get; set; }

        bool IsInitialStateSet { get; set; }

        Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError);

        void Disconnect();

        void Reset();

        void SendCommand(ICommandWithActions command, int? timeout_ms = null);

        Task CombineNames();
    }
}
