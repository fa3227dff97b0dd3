// Stand-in for 32feet's InTheHand.Net.Sockets.BluetoothDeviceInfo (see InTheHand.csproj): what a
// discovery reports about one device; two infos are equal when their addresses are.
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        internal BluetoothDeviceInfo(BluetoothAddress address, string name, bool authenticated, ClassOfDevice classOfDevice)
        {
            DeviceAddress = address;
            DeviceName = name;
            Authenticated = authenticated;
            ClassOfDevice = classOfDevice;
        }

        public BluetoothAddress DeviceAddress { get; }

        public string DeviceName { get; }

        public bool Authenticated { get; }

        public ClassOfDevice ClassOfDevice { get; }

        public override bool Equals(object obj) => obj is BluetoothDeviceInfo other && Equals(other.DeviceAddress, DeviceAddress);

        public override int GetHashCode() => DeviceAddress.GetHashCode();
    }
}
