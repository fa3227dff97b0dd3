/*
 * Keeps an observable list of device models that notifies bindings when the list is replaced.
 * Resetting disposes every held device, empties the list and installs a fresh one, and disposing
 * the collection performs that reset once.
 */
using System;
using System.Collections.ObjectModel;
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;

namespace MqttCommunication.Collections
{
    public class MqttDeviceCollection : ObservableObject, IMRUDeviceCollection, IDisposable
    {
        private ObservableCollection<IMRUDeviceModel> _devices;
        protected bool _disposed;

        public MqttDeviceCollection()
        {
            ResetDevices();
        }

        public ObservableCollection<IMRUDeviceModel> Devices
        {
            get { return _devices; }
            set { Set(ref _devices, value); }
        }

        public bool IsRefreshing
        { get { return false; } }

        public bool IsSupported
        { get { return true; } }

        public void ResetDevices()
        {
            // Null only during the constructor's first reset; old devices are disposed before
            // clearing.
            if (Devices != null)
            {
                foreach (var d in Devices)
                    d.Dispose();
                Devices.Clear();
            }
            // A new instance is assigned so Set sees a different reference and raises
            // PropertyChanged.
            Devices = new ObservableCollection<IMRUDeviceModel>();
        }

        public void ScanDevices()
        {
            throw new NotImplementedException();
        }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                if (disposing) // release managed resources, when called from Dispose
                    ResetDevices();

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so finalization is skipped.
            GC.SuppressFinalize(this);
        }

        #endregion //IDisposable
    }
}
