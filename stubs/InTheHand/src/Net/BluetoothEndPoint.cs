// Stand-in for 32feet's InTheHand.Net.BluetoothEndPoint (see InTheHand.csproj): a device address
// and the service to reach on it.
using System;

namespace InTheHand.Net
{
    public class BluetoothEndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Address = address;
            Service = service;
        }

        public BluetoothAddress Address { get; }

        public Guid Service { get; }
    }
}
