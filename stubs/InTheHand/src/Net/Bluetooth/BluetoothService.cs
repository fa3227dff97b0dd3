// Stand-in for 32feet's InTheHand.Net.Bluetooth.BluetoothService (see InTheHand.csproj): the
// Bluetooth base UUID of the RFCOMM protocol.
using System;

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        public static readonly Guid RFCommProtocol = new Guid("00000003-0000-1000-8000-00805F9B34FB");
    }
}
