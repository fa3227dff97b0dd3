using System.Collections.ObjectModel;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// The devices found on one kind of connection.
    /// </summary>
    public interface IMRUDeviceCollection
    {
        ObservableCollection<IMRUDeviceModel> Devices { get; set; }

        bool IsSupported { get; }

        void ScanDevices();
    }
}
