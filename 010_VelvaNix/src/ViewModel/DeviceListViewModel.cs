using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommandCommunication.Interface;
using GalaSoft.MvvmLight.Threading;
using MqttCommunication;
using MqttCommunication.Collections;
using MqttCommunication.Devices;
using SELROVIA.Modbus.Collections;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using VelvaNix.Model;
using VelvaNix.Service;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// The device list of the live measurement and data storage pages ("deviceList"). Besides the
    /// HID and Bluetooth analysers of its base it lists the stored Modbus and MQTT connections, and
    /// reloads them when such a connection is saved or deleted. A connected device is handed to
    /// the view models of its kind as a message, and Protocol picks the page for it.
    /// </summary>
    public class DeviceListViewModel : DataExchangeDeviceListViewModel
    {
        public DeviceListViewModel()
        {
            ModbusDeviceCollection = new ModbusDeviceCollection();
            MqttDeviceCollection = new MqttDeviceCollection();
            LoadModbusDevices();
            _ = MqttService.LoadDevices(MqttDeviceCollection, OnDevicesChanged);

            MessengerInstance.Register<ModbusConnectionModel>(this, "DataBaseUpdate", connection => LoadModbusDevices());
            MessengerInstance.Register<MqttConnectionControlModel>(this, "DataBaseUpdate", connection => _ = MqttService.ReloadDevices(MqttDeviceCollection, OnDevicesChanged));
        }

        public IMRUDeviceCollection ModbusDeviceCollection { get; }

        public IMRUDeviceCollection MqttDeviceCollection { get; }

        /// <summary>
        /// Devices on one serial port or TCP address are joined into one bus.
        /// </summary>
        private async void LoadModbusDevices()
        {
            var devices = await ModbusService.LoadModbusDevicesFromDataBaseAsync();
            ModbusDeviceCollection.Devices = new ObservableCollection<IMRUDeviceModel>(await ModbusService.OrderModbusDevicesIntoBus(devices));
            OnDevicesChanged();
        }

        /// <summary>
        /// HID and Bluetooth analysers first, then the Modbus devices and buses, then MQTT.
        /// </summary>
        public override List<IMeasurementContainer> ContainerCollection
        {
            get
            {
                var current = base.ContainerCollection;
                current.AddRange(ModbusDeviceCollection?.Devices?.OfType<IMeasurementContainer>() ?? Enumerable.Empty<IMeasurementContainer>());
                current.AddRange(MqttDeviceCollection?.Devices?.OfType<IMeasurementContainer>() ?? Enumerable.Empty<IMeasurementContainer>());
                return current;
            }
        }

        public override bool ShowModbusButton => true;

        public override void Cleanup()
        {
            base.Cleanup();
            (ModbusDeviceCollection as ModbusDeviceCollection)?.Dispose();
            (MqttDeviceCollection as MqttDeviceCollection)?.Dispose();
        }

        /// <summary>
        /// Each kind of view model registers for its own device type, so the container is sent
        /// under that type; every device also goes out as IMRUDeviceModel, which resets the graphs.
        /// </summary>
        protected override void OnConnectSuccess(IMeasurementContainer container)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                switch (container)
                {
                    case LiveMeasurementContainer dadex:
                        Protocol = ProtocolType.eDadex;
                        MessengerInstance.Send(dadex);
                        break;
                    case BaseLiveModbusDevice modbus:
                        Protocol = ProtocolType.eModbus;
                        MessengerInstance.Send(modbus);
                        break;
                    case LiveMqttDevice mqtt:
                        Protocol = ProtocolType.eMqtt;
                        MessengerInstance.Send(mqtt);
                        break;
                }

                MessengerInstance.Send(container.Device);
                RaisePropertyChanged(() => ContainerCollection);
            });
        }
    }
}
