// Stand-in for 32feet's InTheHand.Net.Bluetooth.BluetoothSecurity (see InTheHand.csproj): pairing
// with a device of DevicesInRange, which takes the PIN it was given.
namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothSecurity
    {
        public static bool PairRequest(BluetoothAddress device, string pin) => DevicesInRange.Pair(device, pin);
    }
}
