/*
 * Stores one Modbus connection's settings as a SQLite row: serial parameters or an IP address and
 * port, plus a slave ID and a name. Each setter raises change notification. Once the row has a
 * nonzero ID, each setter also writes the whole object back through the repository. Edits to a
 * saved model therefore persist at once, while an unsaved one changes only in memory.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;
using System.IO.Ports;

namespace SELROVIA.Modbus
{

    public class ModbusConnectionModel : ObservableObject, IDBObject
    {
        [PrimaryKey][AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// Leaves all fields at their defaults and Repo null, so this instance cannot save until
        /// Repo is assigned.
        /// </summary>
        public ModbusConnectionModel()
        {

        }

        /// <summary>
        /// These defaults do not trigger saves because ID is still 0.
        /// </summary>
        public ModbusConnectionModel(IModbusRepository repo)
        {
            ComPort = "";
            Repo = repo;
            BaudRate = 9600;
            DataBits = 8;
            Parity = Parity.Even;
            StopBits = StopBits.One;
            Handshake = Handshake.None;
            ConnectionType = EModbusConnection.Serial;
            IPAddress = null;
            Port = null;
        }

        #region Basic Properties
        private string _comPort;
        public string ComPort
        {
            get => _comPort;
            set
            {
                // Set returns true only on an actual change, so writing the same value never
                // reaches the repository.
                if (Set(ref _comPort, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private int _baudRate;
        public int BaudRate
        {
            get => _baudRate;
            set
            {
                if (Set(ref _baudRate, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }


        private int _dataBits;
        public int DataBits
        {
            get => _dataBits;
            set
            {
                if (Set(ref _dataBits, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private Parity _parity;
        public Parity Parity
        {
            get => _parity;
            set
            {
                if (Set(ref _parity, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private StopBits _stopBits;
        public StopBits StopBits
        {
            get => _stopBits;
            set
            {
                if (Set(ref _stopBits, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private string _iPAddress;
        public string IPAddress
        {
            get => _iPAddress;
            set
            {
                if (Set(ref _iPAddress, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private EModbusConnection _connectionType;
        public EModbusConnection ConnectionType
        {
            get => _connectionType;
            set
            {
                if (Set(ref _connectionType, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }
        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (Set(ref _name, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }
        private int _slaveID;
        public int SlaveID
        {
            get => _slaveID;
            set
            {
                if (Set(ref _slaveID, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private int? _port;
        public int? Port
        {
            get => _port;
            set
            {
                if (Set(ref _port, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        private Handshake _handshake;
        public Handshake Handshake
        {
            get => _handshake;
            set
            {
                if (Set(ref _handshake, value) && IsSavedInDB)
                    SaveToRepo();
            }
        }

        #endregion

        /// <summary>
        /// Kept out of the table. The getter is protected, so only this class and subclasses read
        /// it.
        /// </summary>
        [Ignore]
        public IModbusRepository Repo { protected get; set; }

        /// <summary>
        /// ID 0 means the row has not been stored yet.
        /// </summary>
        [Ignore]
        public bool IsSavedInDB => ID != 0;

        
        #region database

        /// <summary>
        /// True only when the repository reports a positive count. False when no repository is
        /// assigned.
        /// </summary>
        public bool SaveToRepo()
        {
            if (Repo != null) return 0 < Repo.SaveObject(this);

            return false;
        }

        /// <summary>
        /// Uses the same rule as SaveToRepo: true only on a positive count from the repository.
        /// </summary>
        public bool DeleteFromRepo()
        {
            if (Repo != null) return 0 < Repo.DeleteObject(this);

            return false;
        }
        #endregion

        #region Override / Overloads
        /// <summary>
        /// Serial links show the COM port, which is empty by default. Other links show the address
        /// and port joined by a colon, with an empty part where either is null.
        /// </summary>
        public override string ToString() => ConnectionType == EModbusConnection.Serial ? ComPort : $"{IPAddress}:{Port}";
        #endregion
    }
}
