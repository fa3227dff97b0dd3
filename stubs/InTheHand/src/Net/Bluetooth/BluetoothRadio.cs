// Stand-in for 32feet's InTheHand.Net.Bluetooth.BluetoothRadio (see InTheHand.csproj): the radio
// of this machine, which reaches the devices of DevicesInRange.
using System;

namespace InTheHand.Net.Bluetooth
{
    public sealed class BluetoothRadio
    {
        private BluetoothRadio(string name)
        {
            Name = name;
        }

        public static BluetoothRadio Default { get; } = new BluetoothRadio(Environment.MachineName);

        public string Name { get; }
    }
}
