/*
 * Keeps an observable list of HID device models in step with the scans of a HIDDeviceFinder. The
 * constructor creates an empty list first and then the finder, whose background scans report back
 * through OnFindSuccess or OnFindError. Each success builds a new collection that reuses models
 * whose device path was already known, tears down the models left out, and then calls the supplied
 * change callback. Dispose stops the finder before it disconnects and disposes the remaining
 * models.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;
using SELROVIA.Generic.Hid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace HIDCommandCommunication
{
    public class HIDDeviceCollection : ObservableObject, IMRUDeviceCollection, IDisposable
    {
        #region Fields

        /// <summary>
        /// Invoked with no null check at the end of each successful scan; a null here throws inside
        /// OnFindSuccess's try block, where it is caught.
        /// </summary>
        private readonly Action _devicesChanged;

        private HIDDeviceFinder _deviceFinder;

        private ObservableCollection<IMRUDeviceModel> _devices;

        private bool _isRefreshing;

        #endregion

        #region Constructors

        public HIDDeviceCollection(
            Action onDevicesChanged)
        {
            _devicesChanged = onDevicesChanged;

            // Stays true until the first scan reports back through OnFindSuccess or OnFindError.
            IsRefreshing = true;

            // Devices must exist before the finder starts, because OnFindSuccess enumerates the
            // previous list and OnFindError clears it.
            ResetDevices();

            _deviceFinder = new HIDDeviceFinder(OnFindSuccess, OnFindError);
        }

        #endregion

        #region Properties

        public ObservableCollection<IMRUDeviceModel> Devices
        {
            get { return _devices; }
            set { Set(ref _devices, value); }
        }

        public bool IsSupported
        {
            get { return true; }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            private set { Set(ref _isRefreshing, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes the current models and clears the old collection in place before assigning a
        /// fresh one, so any holder of the old instance sees it empty.
        /// </summary>
        public void ResetDevices()
        {
            if (Devices != null)
            {
                foreach (IMRUDeviceModel device in Devices)
                {
                    device.Dispose();
                }
                Devices.Clear();
            }
            Devices = new ObservableCollection<IMRUDeviceModel>();
        }

        public void ScanDevices()
        {
            throw new NotImplementedException();
        }

        #region DAcquisition

        /// <summary>
        /// Matching by DevicePathName lets a device that stays plugged in keep its model,
        /// connection and state across rescans; a path not seen before gives null.
        /// </summary>
        private HIDDeviceModel GetDeviceModelFor(HidDevice device)
        {
            foreach (HIDDeviceModel deviceModel in Devices)
            {
                if (deviceModel.DevicePathName == device.DevicePathName)
                {
                    return deviceModel;
                }
            }
            return null;
        }

        /// <summary>
        /// The enumeration runs lazily inside the ObservableCollection constructor in
        /// OnFindSuccess, so GetDeviceModelFor still searches the old list at that point.
        /// </summary>
        private IEnumerable<IMRUDeviceModel> GetDevices(IList<HidDevice> devices)
        {
            foreach (HidDevice device in devices)
            {
                HIDDeviceModel deviceModel = GetDeviceModelFor(device);
                yield return deviceModel ?? new HIDDeviceModel(device);
            }
        }

        #endregion

        #region Callbacks

        private void OnFindSuccess(IList<HidDevice> devices)
        {
            try
            {
                ObservableCollection<IMRUDeviceModel> oldDevices = Devices;
                Devices = new ObservableCollection<IMRUDeviceModel>(
                    GetDevices(
                        devices));

                // Models that were not carried over into the new list are torn down.
                foreach (IMRUDeviceModel oldDevice in oldDevices)
                {
                    // The check uses references rather than Equals, because model equality is by
                    // name and connection type. Example: the old list is {A, B} and the scan finds
                    // only A's path, so the new list is {A} and B is disconnected and disposed.
                    if (oldDevice != null && !Devices.Any(d => ReferenceEquals(d, oldDevice)))
                    {
                        if (oldDevice.IsConnected)
                        {
                            oldDevice.Disconnect();
                        }

                        oldDevice.Dispose();
                    }
                }

                IsRefreshing = false;

                _devicesChanged();
            }
            catch (Exception)
            {
            }
        }

        private void OnFindError(Exception error)
        {
            try
            {
                Devices.Clear();

                IsRefreshing = false;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion

        #region IDisposable

        protected bool _disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The finder is disposed first, so its watchers stop starting scans while the
                    // models are torn down.
                    _deviceFinder.Dispose();
                    _deviceFinder = null;

                    if (Devices != null)
                    {
                        foreach (var device in Devices)
                        {
                            if (device != null)
                            {
                                if (device.IsConnected)
                                {
                                    device.Disconnect();
                                }

                                device.Dispose();
                            }
                        }
                        Devices = null;
                    }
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
