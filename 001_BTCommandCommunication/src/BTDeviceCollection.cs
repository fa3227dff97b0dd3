/*
 * Keeps a UI-bound list of Bluetooth device models in step with scans run by a BTDeviceFinder.
 * ScanDevices drops every entry that is not connected, marks the collection as refreshing and
 * starts a find. The finder reports back through OnFindSuccess, once per accepted device with the
 * refreshing flag true and finally with a null list and false, or through OnFindError. Found
 * devices are wrapped in a model and added on the UI thread, so connected devices survive rescans.
 * The onDevicesChanged callback is raised when a scan starts and after each success report.
 */
using BTCommandCommunication.Classic;
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using InTheHand.Bluetooth;
using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BTCommandCommunication
{
    public class BTDeviceCollection : ObservableObject, IMRUDeviceCollection, IDisposable
    {
        /// <summary>
        /// Raised after a scan starts and after each success report so the owner can react; may be
        /// null.
        /// </summary>
        private readonly Action _devicesChanged;
        private BTDeviceFinder _deviceFinder;

        private ObservableCollection<IMRUDeviceModel> _devices;

        private bool _isRefreshing;

        public BTDeviceCollection(Action onDevicesChanged, bool startInitialScan = false)
        {
            _devicesChanged = onDevicesChanged;
            // Devices must exist before any scan, since ScanDevices and both find callbacks
            // enumerate it.
            ResetDevices();
            _deviceFinder = new BTDeviceFinder(OnFindSuccess, OnFindError);
            if (startInitialScan)
            {
                ScanDevices();
            }
        }

        public bool IsSupported => BTDeviceFinder.IsSupported;

        public ObservableCollection<IMRUDeviceModel> Devices
        {
            get => _devices;
            set => Set(ref _devices, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set => Set(ref _isRefreshing, value);
        }

        /// <summary>
        /// Disposes and clears the current models, then swaps in a fresh collection through the
        /// setter so bindings are notified of the new instance.
        /// </summary>
        public void ResetDevices()
        {
            if (Devices != null)
            {
                foreach (var device in Devices)
                {
                    device.Dispose();
                }
                Devices.Clear();
            }
            Devices = new ObservableCollection<IMRUDeviceModel>();
        }

        public void ScanDevices()
        {
            // ToList snapshots the unconnected entries first. The removals are queued to the UI
            // thread and may run after Find has started, but devices added by the new scan are new
            // objects and are not in the snapshot.
            foreach (var notConnectedDevice in Devices.Where(device => !device.IsConnected).ToList())
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => Devices.Remove(notConnectedDevice));
            }
            IsRefreshing = true;
            _devicesChanged?.Invoke();
            _deviceFinder.Find();
        }

        /// <summary>
        /// A null list carries no devices and only updates the refresh state, which is how the
        /// finder signals the end of a successful pass.
        /// </summary>
        private void OnFindSuccess(IList<object> devices, bool isRefreshing)
        {
            if (devices != null)
            {
                foreach (var device in devices)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Classic results (BluetoothDeviceInfo) and LE results (BluetoothDevice)
                        // get different model types; any other object in the list is dropped.
                        if (device is BluetoothDeviceInfo info)
                        {
                            Devices.Add(new BTDeviceModel(info));
                            return;
                        }

                        if (device is BluetoothDevice leDevice)
                        {
                            Devices.Add(new LE.BTDeviceModel(leDevice));
                        }
                    });
                }
            }
            IsRefreshing = isRefreshing;
            _devicesChanged?.Invoke();
        }

        /// <summary>
        /// Both "nothing found" and radio failures come here. Unconnected entries are removed,
        /// while connected devices stay.
        /// </summary>
        private void OnFindError(Exception error)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (var notConnectedDevice in Devices.Where(device => !device.IsConnected).ToList())
                {
                    Devices.Remove(notConnectedDevice);
                }
                IsRefreshing = false;
            });
        }

        #region Dispose Pattern

        protected bool _disposed;

        /// <summary>
        /// Devices are disposed but left in the collection; the finder is disposed and nulled, so
        /// ScanDevices has no finder to use afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (var device in Devices)
                    {
                        device?.Dispose();
                    }
                    _deviceFinder.Dispose();
                    _deviceFinder = null;
                }
                _disposed = true;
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
