// Stand-in for 32feet's InTheHand.Bluetooth (Bluetooth LE; see InTheHand.csproj): this machine has
// no Bluetooth LE, so availability is false, a scan cannot be started and no advertisement comes.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace InTheHand.Bluetooth
{
    public static class Bluetooth
    {
        public static event EventHandler<BluetoothAdvertisingEvent> AdvertisementReceived;

        public static Task<bool> GetAvailabilityAsync() => Task.FromResult(false);

        public static Task<BluetoothLEScan> RequestLEScanAsync()
        {
            var scan = new TaskCompletionSource<BluetoothLEScan>();
            scan.SetException(new PlatformNotSupportedException("Bluetooth LE is not available"));
            return scan.Task;
        }
    }

    public sealed class BluetoothLEScan
    {
        private BluetoothLEScan()
        {
        }

        public void Stop()
        {
        }
    }

    public sealed class BluetoothAdvertisingEvent : EventArgs
    {
        public BluetoothDevice Device { get; }

        public IReadOnlyCollection<Guid> Uuids { get; }
    }

    public sealed class BluetoothDevice
    {
        public string Id { get; }

        public string Name { get; }
    }
}
