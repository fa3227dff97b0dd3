/*
 * Represents a single live Modbus device built from one connection model. The constructor starts
 * it disconnected, takes its name from the model (null when the model is null), and keeps the
 * master creator. It then initializes its values using the bus flag, builds the connection
 * description and subscribes to its own state changes.
 */
using SELROVIA.Modbus.Models;
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using SELROVIA.Modbus.Communication;
using CommandCommunication.Types;
using System;

namespace SELROVIA.Modbus.Devices
{
    public class LiveModbusDevice : BaseLiveModbusDevice
    {
        public override Action<TimeSpan> CounterFinished { get; protected set; }

        public LiveModbusDevice(ModbusConnectionModel connectionModel, ModbusMasterCreator masterCreator, ISelectedControlRepository repo, bool partOfBus = false) : base(repo)
        {
            DeviceState = DeviceState.Disconnected;
            ConnectionModel = connectionModel;
            Name = ConnectionModel?.Name;
            _masterCreator = masterCreator;
            // partOfBus is true when LiveModbusBus creates the device.
            InitModbusValues(partOfBus);
            ConnectionDescription = string.Format("{0} {1}", ConnectionType, ConnectionModel);
            DeviceStateChanged += LiveModbusDevice_DeviceStateChanged;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
