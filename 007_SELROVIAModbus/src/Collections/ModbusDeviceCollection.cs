/*
 * Keeps a bindable list of device models. ResetDevices disposes every held device, empties the
 * list and assigns a fresh one, and Dispose runs that reset only once. The collection reports that
 * it is never refreshing and is always supported.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace SELROVIA.Modbus.Collections
{
    public partial class ModbusDeviceCollection : ObservableObject, IMRUDeviceCollection, IDisposable
    {
        private ObservableCollection<IMRUDeviceModel> _devices;
        protected bool _disposed;
        public ModbusDeviceCollection()
        {
            // Devices is still null here, so this only assigns the first empty collection.
            ResetDevices();
        }

        public ObservableCollection<IMRUDeviceModel> Devices
        {
            get => _devices;
            // Set raises a property-change notification when the collection is replaced, so
            // bindings pick up the new list.
            set => Set(ref _devices, value);
        }

        public bool IsRefreshing => false;
        public bool IsSupported => true;

        /// <summary>
        /// Modbus devices are not searched for: they come from the stored connections.
        /// </summary>
        public void ScanDevices()
        {
            throw new NotImplementedException();
        }
        public void ResetDevices()
        {
            if (Devices != null)
            {
                foreach (var device in Devices)
                {
                    device.Dispose();
                }
                // Clearing first empties the old collection for anyone still holding it before it
                // is replaced.
                Devices.Clear();
            }
            Devices = new ObservableCollection<IMRUDeviceModel>();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    ResetDevices();
                }

                // Set even when disposing is false, so later calls skip the reset.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }


    }
}
