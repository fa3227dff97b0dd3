// Part of the 32feet stand-in (see InTheHand.csproj), not a 32feet type: the classic Bluetooth
// devices within reach of the stand-in radio. Each is a device stand-in listening on a TCP
// endpoint of this machine (the caller gives it, e.g. 127.0.0.1 and the port the stand-in got);
// BluetoothClient's discovery lists them and its connection is a TCP connection to that endpoint.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using InTheHand.Net.Sockets;

namespace InTheHand.Net.Bluetooth
{
    public static class DevicesInRange
    {
        private static readonly List<Entry> _devices = new List<Entry>();
        private static ulong _lastAddress = 0x00A050000000UL;

        /// <summary>
        /// Puts a device in range and returns its address. A device not paired yet takes the
        /// given PIN at pairing.
        /// </summary>
        public static BluetoothAddress Add(string name, IPEndPoint endPoint, bool paired = true, string pin = "0000",
            MajorDeviceClass majorDevice = MajorDeviceClass.Uncategorized)
        {
            lock (_devices)
            {
                var address = new BluetoothAddress(++_lastAddress);
                _devices.Add(new Entry { Name = name, Address = address, EndPoint = endPoint, Paired = paired, Pin = pin, MajorDevice = majorDevice });
                return address;
            }
        }

        public static void Remove(BluetoothAddress address)
        {
            lock (_devices)
            {
                _devices.RemoveAll(entry => entry.Address.Equals(address));
            }
        }

        internal static BluetoothDeviceInfo[] Discover(bool paired, bool unpaired)
        {
            lock (_devices)
            {
                return _devices.Where(entry => entry.Paired ? paired : unpaired)
                    .Select(entry => new BluetoothDeviceInfo(entry.Address, entry.Name, entry.Paired, new ClassOfDevice(entry.MajorDevice)))
                    .ToArray();
            }
        }

        internal static IPEndPoint EndPointOf(BluetoothAddress address)
        {
            lock (_devices)
            {
                return _devices.FirstOrDefault(entry => entry.Address.Equals(address))?.EndPoint;
            }
        }

        internal static bool Pair(BluetoothAddress address, string pin)
        {
            lock (_devices)
            {
                var entry = _devices.FirstOrDefault(e => e.Address.Equals(address));
                if (entry == null || (!entry.Paired && entry.Pin != pin))
                {
                    return false;
                }
                entry.Paired = true;
                return true;
            }
        }

        private class Entry
        {
            public string Name;
            public BluetoothAddress Address;
            public IPEndPoint EndPoint;
            public bool Paired;
            public string Pin;
            public MajorDeviceClass MajorDevice;
        }
    }
}
