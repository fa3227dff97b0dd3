// Stand-in for 32feet's InTheHand.Net.Sockets.BluetoothClient (see InTheHand.csproj): discovery
// lists the devices of DevicesInRange; the RFCOMM link to one of them is a TCP connection to its
// endpoint, and GetStream returns a real NetworkStream over it.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using InTheHand.Net.Bluetooth;

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient : IDisposable
    {
        private NetworkStream _stream;

        public Socket Client { get; private set; }

        public bool Connected => Client?.Connected ?? false;

        /// <summary>
        /// All devices in range, paired or not.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices() => DevicesInRange.Discover(true, true);

        /// <summary>
        /// The 32feet 3.x form: paired devices when authenticated or remembered is asked for,
        /// unpaired ones when unknown is, at most maxDevices of them.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly)
        {
            var devices = DevicesInRange.Discover(authenticated || remembered, unknown);
            if (devices.Length > maxDevices)
            {
                Array.Resize(ref devices, maxDevices);
            }
            return devices;
        }

        /// <summary>
        /// Connects in the background and then calls requestCallback; the result is completed
        /// whether or not the connection came about, which Connected tells.
        /// </summary>
        public IAsyncResult BeginConnect(BluetoothEndPoint remoteEP, AsyncCallback requestCallback, object state)
        {
            var result = new TaskCompletionSource<bool>(state);
            ConnectAsync(remoteEP).ContinueWith(connect =>
            {
                result.SetResult(connect.Status == TaskStatus.RanToCompletion);
                requestCallback?.Invoke(result.Task);
            });
            return result.Task;
        }

        private async Task ConnectAsync(BluetoothEndPoint remoteEP)
        {
            var endPoint = DevicesInRange.EndPointOf(remoteEP.Address);
            if (endPoint == null)
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }
            Client = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            await Client.ConnectAsync(endPoint);
        }

        public NetworkStream GetStream()
        {
            if (!Connected)
            {
                throw new InvalidOperationException("Not connected");
            }
            return _stream ?? (_stream = new NetworkStream(Client, true));
        }

        public void Dispose()
        {
            _stream?.Dispose();
            Client?.Dispose();
        }
    }
}
