/*
 * Backs a connection setup form: it holds the ModbusConnectionModel being edited and supplies
 * option lists for serial port, baud rate, data bits, parity, stop bits, connection type and known
 * devices. The constructors either create a model, with or without a repository, or wrap an
 * existing one.
 */
using GalaSoft.MvvmLight;
using SELROVIA.Modbus.Interfaces;
using System.Collections.Generic;
using System.IO.Ports;

namespace SELROVIA.Modbus.Models
{
  public class ModbusConnectionCreatorModel : ObservableObject
  {
    public ModbusConnectionCreatorModel()
    {
      // Without a repository, SaveToRepo on this model returns false, so edits are not stored.
      ConnectionModel = new ModbusConnectionModel();
    }
    public ModbusConnectionCreatorModel(IModbusRepository repo)
    {
      ConnectionModel = new ModbusConnectionModel(repo);
    }
    public ModbusConnectionCreatorModel(ModbusConnectionModel connectionModel)
    {
      ConnectionModel = connectionModel;
    }
    private ModbusConnectionModel _connectionModel;
    public ModbusConnectionModel ConnectionModel { get => _connectionModel; set => Set(ref _connectionModel, value); }
    /// <summary>
    /// Each read asks the operating system for the current serial port names, so ports attached
    /// since the last read show up.
    /// </summary>
    public List<string> ComPortList => new List<string>(SerialPort.GetPortNames());
    public List<int> BaudratesList => new List<int>() { 1200, 2400, 4800, 9600, 14400, 19200, 38400, 56000, 57600, 115200 };
    public List<int> DataBitsList => new List<int>() { 7, 8 };
    public List<Parity> ParitiesList => new List<Parity>() { Parity.Even, Parity.Odd, Parity.None };
    public List<StopBits> StopBitsList => new List<StopBits>() { StopBits.One, StopBits.Two };
    public List<EModbusConnection> ConnectionTypeList => new List<EModbusConnection>() { EModbusConnection.Serial, EModbusConnection.TCP };
    /// <summary>
    /// Builds a new device description object and a new list on every read.
    /// </summary>
    public List<string> DeviceList => new List<string>(new ModbusDeviceDescription().GetDeviceNames());
    private string _selectedDevice;
    /// <summary>
    /// Picking a device names the connection after it (the live device looks its description up by
    /// that name) and fills in its port only while no port is set, so a port the user entered is
    /// kept.
    /// </summary>
    public string SelectedDevice { get => _selectedDevice; set {
        // Set returns false when the same device is chosen again, so nothing is renamed or filled
        // in then.
        if (Set(ref _selectedDevice, value))
        {
          var modbusDeviceDescription = new ModbusDeviceDescription();
          var connection = ConnectionModel;
          connection.Name = value;
          if (connection.Port == null)
          {
            var deviceId = modbusDeviceDescription.GetPortFromName(value);
            connection.Port = deviceId;
          }
        }
      }
    }
  }
}
