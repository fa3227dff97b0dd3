/*
 * Runs one combined Bluetooth discovery pass and reports results through two callbacks given at
 * construction. Find starts the pass on a thread-pool thread unless one is already running. DoFind
 * then starts an LE scan when Bluetooth is available, runs classic inquiry, keeps the LE scan
 * going for two more seconds, and finally reports either an error or completion. Each newly
 * accepted device is pushed to the success callback at once with the refreshing flag true. A
 * lock-guarded list of found devices is used to filter repeat advertisements and to count the
 * pass's results.
 */
using InTheHand.Bluetooth;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BTCommandCommunication
{
    public class BTDeviceFinder : IDisposable
    {
        private Action<IList<object>, bool> _onSuccess;
        private Action<Exception> _onError;
        private List<object> _bluetoothDevices;
        private readonly object _devicesLock = new object();
        /// <summary>
        /// Static, so the LE scan handle is shared by every finder instance; once any scan has been
        /// requested it stays non-null.
        /// </summary>
        static BluetoothLEScan _scan = null;

        public BTDeviceFinder(Action<IList<object>, bool> onSuccess, Action<Exception> onError)
        {
            _onSuccess = onSuccess;
            _onError = onError;
        }

        public bool IsRefreshing { get; private set; }

        public void Find()
        {
            // Calls made while a pass is running are ignored; the flag is cleared at the end of
            // DoFind on both the success and the error path.
            if (IsRefreshing)
            {
                return;
            }
            IsRefreshing = true;
            // A fresh list for each pass, so the final count covers only this pass.
            _bluetoothDevices = new List<object>();
            ThreadPool.QueueUserWorkItem(ignored => DoFind(_onSuccess, _onError));
        }

        private async void DoFind(
            Action<IList<object>, bool> onSuccess, 
            Action<Exception> onError)
        {
            try
            {
                if (await Bluetooth.GetAvailabilityAsync())
                {
                    // Removing before adding keeps the static event from holding two subscriptions
                    // to this handler when Find runs again.
                    Bluetooth.AdvertisementReceived -= OnBluetoothAdvertisementReceived;
                    Bluetooth.AdvertisementReceived += OnBluetoothAdvertisementReceived;
                    _scan = await Bluetooth.RequestLEScanAsync();
                }
                // Enumerating the tasks runs DiscoverDevices, then each classic device is checked
                // on its own task; all must finish before the LE wait starts.
                await Task.WhenAll(GetDeviceInfosTasks().ToArray());
                if(_scan != null)
                {
                    await KeepScanningFor(TimeSpan.FromSeconds(2));
                }
                int count;
                lock (_devicesLock)
                {
                    count = _bluetoothDevices.Count;
                }
                // An empty pass goes to the error callback, which the collection uses to clear
                // unconnected entries; a non-empty pass ends with a null list and false.
                if (count == 0)
                {
                    _onError?.Invoke(new Exception("No device found"));
                }
                else
                {
                    _onSuccess?.Invoke(null, false);
                }
                IsRefreshing = false;
            }
            catch (Exception e)
            {
                // Exceptions from the availability check, scanning or discovery land here, and no
                // final success report is made.
                onError?.Invoke(e);
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Lets advertisements arrive for the given span, then stops the shared scan; with 2
        /// seconds, the scan stops two seconds after classic discovery completes.
        /// </summary>
        private Task KeepScanningFor(TimeSpan span)
        {
            return Task.Delay(span).ContinueWith(_ => _scan.Stop());
        }

        private IEnumerable<Task> GetDeviceInfosTasks()
        {
            var client = new InTheHand.Net.Sockets.BluetoothClient();
            foreach (var device in client.DiscoverDevices())
            {
                yield return OnClassicDeviceFound(device);
            }
        }

        private Task OnClassicDeviceFound(BluetoothDeviceInfo bluetoothDeviceInfo)
        {
            return Task.Run(() =>
            {
                // Only devices whose major class is Uncategorized are kept; all others are skipped
                // without a report.
                if (bluetoothDeviceInfo.ClassOfDevice.MajorDevice == MajorDeviceClass.Uncategorized)
                {
                    lock (_devicesLock)
                    {
                        _bluetoothDevices.Add(bluetoothDeviceInfo);
                    }
                    // Classic reports are marshalled to the UI thread, while LE reports from the
                    // advertisement handler are invoked directly on whatever thread raises the
                    // event.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _onSuccess?.Invoke(new[] {bluetoothDeviceInfo}, true));
                }
            });
        }

        private void OnBluetoothAdvertisementReceived(object sender, BluetoothAdvertisingEvent e)
        {
            bool added = false;
            lock (_devicesLock)
            {
                // An advertisement is accepted only once per device Id, and only if it has a
                // non-empty name and at least one service UUID; later advertisements from the same
                // device are dropped.
                if (!_bluetoothDevices.Any(dev => (dev as BluetoothDevice)?.Id == e.Device?.Id) &&
                    e.Device != null && !string.IsNullOrEmpty(e.Device.Name) && e.Uuids?.Count() > 0)
                {
                    _bluetoothDevices.Add(e.Device);
                    added = true;
                }
            }
            // The callback runs outside the lock so it cannot hold up other advertisement handlers
            // or classic tasks.
            if (added)
            {
                _onSuccess?.Invoke(new[] {e.Device}, true);
            }
        }

        public static bool IsSupported
        {
            get
            {
                try
                {
                    // A missing or failing default radio, including a null Default, yields false
                    // instead of an exception.
                    return BluetoothRadio.Default.Name != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        #region Dispose Pattern

        protected bool Disposed { get; set; }

        /// <summary>
        /// Releases the callbacks and the found-device list; it neither stops the shared scan nor
        /// unsubscribes from advertisements.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // dispose managed resources
                    _onSuccess = null;
                    _onError = null;
                    _bluetoothDevices?.Clear();
                    _bluetoothDevices = null;
                }

                Disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
