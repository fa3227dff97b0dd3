/*
 * Holds a serial or TCP Modbus connection setting that can be stored as a SQLite row through
 * IModbusRepository. A property setter acts only when Set reports a real change: it then calls the
 * matching callback, if any, and saves the whole object again once the row exists (ID nonzero).
 * Callbacks and the repository are marked Ignore, so they are not stored as columns.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SELROVIA.Modbus.Interfaces;
using SQLite;
using System;
using System.IO.Ports;

namespace SELROVIA.Modbus.Models
{
  public class ModbusConnectionModel : ObservableObject, IDBObject, IEquatable<ModbusConnectionModel>
  {
    private string _name;
    [Ignore]
    public Action<ModbusConnectionModel> NameChanged { get; set; }
    public string Name { get { return _name; } set { if (Set(ref _name, value)) { NameChanged?.Invoke(this); if (IsSavedInDB) SaveToRepo(); } } }

    private EModbusConnection _connectionType;
    [Ignore]
    public Action<ModbusConnectionModel> ConnectionTypeChanged { get; set; }
    public EModbusConnection ConnectionType { get { return _connectionType; } set { if (Set(ref _connectionType, value)) { ConnectionTypeChanged?.Invoke(this); if (IsSavedInDB) SaveToRepo(); } } }

    private int _slaveID;
    [Ignore]
    public Action<ModbusConnectionModel> SlaveIdChanged { get; set; }
    public int SlaveID { get { return _slaveID; } set { if (Set(ref _slaveID, value)) { SlaveIdChanged?.Invoke(this); if (IsSavedInDB) SaveToRepo(); } } }

    private string _comPort;
    [Ignore]
    public Action<ModbusConnectionModel> ComportChanged { get; set; }
    public string ComPort { get { return _comPort; } set { if (Set(ref _comPort, value)) { ComportChanged?.Invoke(this); if (IsSavedInDB) SaveToRepo(); } } }

    private int _baudRate;
    /// <summary>
    /// Serial framing settings have no change callback; they are only saved.
    /// </summary>
    public int BaudRate { get { return _baudRate; } set { if (Set(ref _baudRate, value)) if (IsSavedInDB) SaveToRepo(); } }
    private int _dataBits;
    public int DataBits { get { return _dataBits; } set { if (Set(ref _dataBits, value)) if (IsSavedInDB) SaveToRepo(); } }
    private Parity _parity;
    public Parity Parity { get { return _parity; } set { if (Set(ref _parity, value)) if (IsSavedInDB) SaveToRepo(); } }
    private StopBits _stopBits;
    public StopBits StopBits { get { return _stopBits; } set { if (Set(ref _stopBits, value)) if (IsSavedInDB) SaveToRepo(); } }
    private Handshake _handshake;
    public Handshake Handshake { get { return _handshake; } set { if (Set(ref _handshake, value)) if (IsSavedInDB) SaveToRepo(); } }

    private string _iPAddress;
    [Ignore]
    public Action<ModbusConnectionModel> IpAddressChanged { get; set; }
    public string IPAddress
    {
      get { return _iPAddress; }
      set
      {
        if (Set(ref _iPAddress, value))
        {
          IpAddressChanged?.Invoke(this);
          if (IsSavedInDB) SaveToRepo();
        }
      }
    }
    private int? _port;
    [Ignore]
    public Action<ModbusConnectionModel> PortChanged { get; set; }
    public int? Port
    {
      get { return _port; }
      set
      {
        if (Set(ref _port, value))
        {
          PortChanged?.Invoke(this);
          if (IsSavedInDB) SaveToRepo();
        }
      }
    }

    /// <summary>
    /// Stays 0 until the row is inserted, which is what IsSavedInDB tests.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public int ID { get; set; }
    [Ignore]
    public IModbusRepository Repo { protected get; set; }
    [Ignore]
    public bool IsSavedInDB => ID != 0;

    /// <summary>
    /// Leaves every field at its default and Repo unset, so nothing is saved until a repository is
    /// assigned and ID is nonzero.
    /// </summary>
    public ModbusConnectionModel() { }

    public ModbusConnectionModel(IModbusRepository repo)
    {
      // ID is still 0 during these assignments, so none of them triggers a save.
      ComPort = "";
      Repo = repo;
      BaudRate = 19200;
      DataBits = 8;
      Parity = Parity.Even;
      StopBits = StopBits.One;
      Handshake = Handshake.None;

      ConnectionType = EModbusConnection.Serial;

      IPAddress = null;
      Port = null;
    }

    /// <summary>
    /// Returns false without a repository; otherwise returns true when the repository reports a
    /// count above zero.
    /// </summary>
    public bool SaveToRepo() => Repo != null && Repo.SaveObject(this, true) > 0;
    public bool DeleteFromRepo() => Repo != null && Repo.DeleteObject(this) > 0;

    /// <summary>
    /// Name, connection type, slave ID and serial framing are not compared; GetHashCode uses the
    /// same four fields, so the two stay consistent.
    /// </summary>
    public bool Equals(ModbusConnectionModel other) => other is ModbusConnectionModel value &&
          value.ID == ID && value.IPAddress == IPAddress && value.Port == Port && value.ComPort == ComPort;
    public override int GetHashCode() => (ID, IPAddress, Port, ComPort).GetHashCode();
    /// <summary>
    /// A TCP connection with no port shows as the address followed by a bare colon.
    /// </summary>
    public override string ToString() => ConnectionType == EModbusConnection.Serial ? ComPort : $"{IPAddress}:{Port}";
  }
}
