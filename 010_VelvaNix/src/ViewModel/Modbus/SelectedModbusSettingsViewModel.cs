/*
 * Tracks the connection settings of the live Modbus device received through the messenger. For a
 * bus it builds one connection creator per bus device and hooks the first connection's change
 * callbacks, so a new connection type, COM port or IP address there is copied to every other bus
 * device's connection. For a single device it builds one ConnectionCreator instead. Each message
 * sets one of the two and nulls the other.
 */
using CommandCommunication.Interface;
using ClientModels.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using SELROVIA.Modbus;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using VelvaNix.Database;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.ViewModel.Modbus
{
    /// <summary>
    /// A ViewModel with settings to handle connections.
    /// </summary>
    public class SelectedModbusSettingsViewModel : ModbusSettingsViewModel
    {
        /// <summary>
        /// The list of connections to the busDevice 
        /// </summary>
        public List<ModbusConnectionCreatorModel> ModbusConnections { get; set; } = null;

        public SelectedModbusSettingsViewModel()
        {
            // Registered without a token, so only default-token device messages reach this
            // handler.
            MessengerInstance.Register<BaseLiveModbusDevice>(this, device =>
            {
                if (device is LiveModbusBus modbusBus)
                {
                    ModbusConnections = modbusBus.BusDevices.Select(dev => new ModbusConnectionCreatorModel((dev as LiveModbusDevice).ConnectionModel)).ToList();
                    // Only the first connection gets callbacks; a bus with no devices leaves none
                    // hooked.
                    var first = ModbusConnections.Select(dev => dev.ConnectionModel).FirstOrDefault();
                    if (first != null)
                    {
                        first.ConnectionTypeChanged = OnConnectionTypeChanged;
                        first.ComportChanged = OnComportChangedChanged;
                        first.IpAddressChanged = OnIpAddressChangedChanged;
                    }
                    ConnectionCreator = null;
                }
                else
                {
                    // A null device passes a null connection model to the creator.
                    ConnectionCreator = new ModbusConnectionCreatorModel(device?.ConnectionModel);
                    ModbusConnections = null;
                }
            });
        }

        /// <summary>
        /// Each handler copies one property from the changed connection to the others.
        /// </summary>
        private void OnIpAddressChangedChanged(ModbusConnectionModel modbusConnectionModel) => SetConnection(modbusConnectionModel, connection => connection.IPAddress = modbusConnectionModel.IPAddress);
        private void OnComportChangedChanged(ModbusConnectionModel modbusConnectionModel) => SetConnection(modbusConnectionModel, connection => connection.ComPort = modbusConnectionModel.ComPort);
        private void OnConnectionTypeChanged(ModbusConnectionModel modbusConnectionModel) => SetConnection(modbusConnectionModel, connection => connection.ConnectionType = modbusConnectionModel.ConnectionType);

        private void SetConnection(ModbusConnectionModel modbusConnectionModel,
            System.Action<ModbusConnectionModel> connection)
        {
            // Reference inequality skips the connection that raised the change; for example, an IP
            // change on the first of three bus devices sets that IP on the other two.
            ModbusConnections.Where(create => create.ConnectionModel != modbusConnectionModel)
                .Select(create => create.ConnectionModel).ToList().ForEach(connection);
        }

    }
}
