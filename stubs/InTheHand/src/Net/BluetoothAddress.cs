// Stand-in for 32feet's InTheHand.Net.BluetoothAddress (see InTheHand.csproj): the 48-bit address
// of a Bluetooth device, compared by value.
namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        public BluetoothAddress(ulong address)
        {
            ToUInt64 = address & 0xFFFFFFFFFFFFUL;
        }

        public ulong ToUInt64 { get; }

        public override bool Equals(object obj) => obj is BluetoothAddress other && other.ToUInt64 == ToUInt64;

        public override int GetHashCode() => ToUInt64.GetHashCode();

        public override string ToString() => ToUInt64.ToString("X12");
    }
}
