/*
 * Base for view models that list measurement devices found over HID and Bluetooth, wrap each one
 * in a measurement container, and let the user select, connect and disconnect one. Both device
 * collections call OnDevicesChanged, which raises ContainerCollection. Its getter rebuilds the
 * list on every read and reuses containers from the previous read by device reference. Picking a
 * container, through the Container property or an IMeasurementContainer message, checks a license
 * limit and connects the device. If the device is Bluetooth, other Bluetooth connections are then
 * dropped. Subclasses react to a made connection in OnConnectSuccess. A ShutDownMessage disposes
 * both collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BTCommandCommunication;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HIDCommandCommunication;
using VelvaNix.Message;
using VelvaNix.Model;

namespace VelvaNix.ViewModel
{
    public abstract class DataExchangeDeviceListViewModel : ViewModelBase
    {
        private IMRUDeviceCollection _hidDeviceCollection;
        private IMRUDeviceCollection _btDeviceCollection;
        /// <summary>
        /// Protected so subclasses can read the selection without going through the Container
        /// setter's limit check.
        /// </summary>
        protected IMeasurementContainer _container;
        private ProtocolType _protocol;

        private ICommand _scanForBtDevicesCommand;

        public enum ProtocolType
        {
            eDadex,
            eModbus,
            eMqtt
        }

        protected DataExchangeDeviceListViewModel()
        {
            // On application shutdown the HID and Bluetooth collections are disposed.
            MessengerInstance.Register<ShutDownMessage>(this,
                msg => { Cleanup(); });

            // Any IMeasurementContainer sent without a token becomes the selection through the
            // Container setter, with its limit and connect logic.
            MessengerInstance.Register<IMeasurementContainer>(this, OnContainerSelection);

            // Both collections report device changes to OnDevicesChanged, which refreshes the
            // container list.
            HidDeviceCollection = new HIDDeviceCollection(OnDevicesChanged);
            BtDeviceCollection = new BTDeviceCollection(OnDevicesChanged);

            // scan for bt devices on startup if enabled
            if (AppSettingsModel.Instance.ScanForBTDevicesOnStartup)
                BtDeviceCollection.ScanDevices();
        }

        public override void Cleanup()
        {
            (HidDeviceCollection as HIDDeviceCollection)?.Dispose();
            (BtDeviceCollection as BTDeviceCollection)?.Dispose();
        }

        private void OnContainerSelection(IMeasurementContainer container)
        {
            Container = container;
        }

        protected void OnDevicesChanged()
        {
            try
            {
                // Only the notification is raised here. The binding then re-reads the getter,
                // which rebuilds the list. Exceptions are shown as a warning and are not passed
                // back into the collection's callback.
                RaisePropertyChanged(() => ContainerCollection);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "VelvaNix", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Searches the previous container list by device reference, so an existing container, with
        /// its state, survives a rebuild. Returns null if there was no previous list or no match.
        /// </summary>
        protected IMeasurementContainer GetOldContainerFor(IMRUDeviceModel device)
        {
            if (OldContainerCollection != null)
            {
                foreach (var cont in OldContainerCollection)
                {
                    if (cont.Device == device) return cont;
                }
            }
            return null;
        }

        /// <summary>
        /// A null device list gives an empty result. If an exception occurs partway through, the
        /// containers created before it are still returned.
        /// </summary>
        protected List<IMeasurementContainer> GetContainerFor(IEnumerable<IMRUDeviceModel> devices)
        {
            var deviceList = new List<IMeasurementContainer>();

            if (devices == null)
            {
                return deviceList;
            }

            try
            {
                foreach (var dev in devices)
                {
                    IMeasurementContainer device = GetOldContainerFor(dev);
                    // Only devices not seen in the previous list get a new
                    // LiveMeasurementContainer.
                    if (device == null)
                        device = new LiveMeasurementContainer(Database.RepositoryAccess.Repo, dev);
                    deviceList.Add(device);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "VelvaNix", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return deviceList;
        }

        protected List<IMeasurementContainer> OldContainerCollection { get; set; }

        /// <summary>
        /// Reading this property has a side effect. Each read stores its result in
        /// OldContainerCollection, and the next read reuses containers from it. HID containers come
        /// first, then Bluetooth. On an exception an empty list is returned and
        /// OldContainerCollection is left unchanged.
        /// </summary>
        public virtual List<IMeasurementContainer> ContainerCollection
        {
            get
            {
                try
                {
                    var current = new List<IMeasurementContainer>();

                    if (HidDeviceCollection?.Devices?.Count > 0)
                    {
                        current.AddRange(GetContainerFor(HidDeviceCollection.Devices));
                    }

                    if (BtDeviceCollection?.Devices?.Count > 0)
                    {
                        current.AddRange(GetContainerFor(BtDeviceCollection.Devices));
                    }

                    OldContainerCollection = current;

                    return current;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "VelvaNix", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return new List<IMeasurementContainer>();
            }
        }

        public IMRUDeviceCollection HidDeviceCollection
        {
            get => _hidDeviceCollection;

            set => Set(ref _hidDeviceCollection, value);
        }

        public IMRUDeviceCollection BtDeviceCollection
        {
            get => _btDeviceCollection;

            set => Set(ref _btDeviceCollection, value);
        }

        public IMeasurementContainer Container
        {
            get => _container;

            set
            {
                // Counts containers whose device is not disconnected. For example, with
                // MaxSelectedDevices at 2 and two devices connected, the assignment is ignored and
                // nothing else runs.
                var connectedDeviceCount = ContainerCollection.Where(dev => (dev.Device.DeviceState != DeviceState.Disconnected)).Count();
                if (connectedDeviceCount >= LicenseLimitationModel.MaxSelectedDevices) return;

                if (Set(ref _container, value))
                {
                    // A null selection, or one without a device, is stored but nothing is
                    // connected and no Bluetooth connection is dropped.
                    if (_container == null || _container.Device == null) return;

                    // An already connected device goes straight to OnConnectSuccess. Otherwise
                    // Connect runs with the success and error callbacks.
                    if (_container.Device.IsConnected)
                    {
                        OnConnectSuccess(Container);
                    }
                    else
                    {
                        _container.Connect(OnConnectSuccess, OnConnectError);
                    }

                    DisconnectBluetoothDevices();

                    RaisePropertyChanged(() => ContainerCollection);
                }
            }
        }

        private void DisconnectBluetoothDevices()
        {
            // break other bt connections if used device is bt
            // connections via hid or modbus are not reduced
            if (Container.ConnectionType != ConnectionType.eBt) return;

            foreach (var container in ContainerCollection)
            {
                if (container.ConnectionType == ConnectionType.eBt &&
                    container.Device.IsConnected && container.Device != Container.Device)
                {
                    // HandleDisconnectEvent is detached before disconnecting, so this deliberate
                    // disconnect does not reach it.
                    container.Device.Disconnected -= HandleDisconnectEvent;
                    container.Device.Disconnect();
                }
            }
        }

        protected void HandleDisconnectEvent(Object sender, EventArgs e)
        {
            // The selection is cleared only when the sender is the selected container itself,
            // compared by reference.
            if (Container == sender)
            {
                Container = null;
            }
        }

        public ProtocolType Protocol
        {
            get => _protocol;
            set => Set(ref _protocol, value);
        }

        protected abstract void OnConnectSuccess(IMeasurementContainer container);

        /// <summary>
        /// By default a failed connect clears the selection. Overrides can do more.
        /// </summary>
        protected virtual void OnConnectError(Exception ex) 
        {
            Container = null;
        }

        /// <summary>
        /// scan for available bluetooth devices
        /// </summary>
        public ICommand ScanForBtDevicesCommand => _scanForBtDevicesCommand =
            _scanForBtDevicesCommand ?? new RelayCommand(() => BtDeviceCollection.ScanDevices(),
                () => BtDeviceCollection.IsSupported);

        /// <summary>
        /// start creating new modbus device dialog
        /// </summary>
        public RelayCommand NewModbusDeviceCommand => new RelayCommand(
            () => MessengerInstance.Send(new object(), ViewModelLocator.ShowWindowNewModbusConnection));

        /// <summary>
        /// connect the selected device
        /// </summary>
        public RelayCommand<object> ConnectDevice => new RelayCommand<object>(container =>
        {
            // Clicking the container that is already selected reconnects it directly, which skips
            // the setter's limit check and the Bluetooth disconnects. Any other container goes
            // through the setter.
            if (Container != null && Container == container as IMeasurementContainer)
                Container.Connect(OnConnectSuccess, OnConnectError);
            else
                Container = container as IMeasurementContainer;
        });

        /// <summary>
        /// disconnect the selected device
        /// </summary>
        public RelayCommand<object> DisconnectDevice => new RelayCommand<object>(obj =>
        {
            // A parameter that is not an IMeasurementContainer is ignored.
            var toDisconnect = obj as IMeasurementContainer;
            if (toDisconnect == null)
                return;

            // A recording device is not disconnected. The user is asked to stop logging first.
            if (toDisconnect.Device.DeviceState == DeviceState.Recording)
            {
                MessageBox.Show(Properties.Resources.PleaseStopLogging, "VelvaNix", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                toDisconnect.Device?.Disconnect();
                // The selection is cleared if it wraps the device that was just disconnected.
                if (Container != null && Container.Device == toDisconnect.Device)
                {
                    Container = null;
                }
            }
        });

        /// <summary>
        /// Subclasses override this to show the button for creating a Modbus connection.
        /// </summary>
        public virtual bool ShowModbusButton => false;
    }
}
