using SELROVIA.Modbus.Models;
using System;
using System.Collections.Generic;

namespace SELROVIA.Modbus.Communication
{
    public sealed class ModbusMasterCreator
    {
        #region Singelton
        /// <summary>
        /// volatile together with the second null check inside the lock ensures only one instance
        /// is created and that other threads see it fully constructed.
        /// </summary>
        private static volatile ModbusMasterCreator instance;
        private static readonly object syncRoot = new Object();

        private ModbusMasterCreator() { }

        public static ModbusMasterCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ModbusMasterCreator();
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The dictionary is not locked, so the lookup and the add in GetModbusMasterFor are not
        /// atomic across threads.
        /// </summary>
        Dictionary<string, SELROVIAModbusMaster> MasterDict { get; set; } = new Dictionary<string, SELROVIAModbusMaster>();
        #endregion

        #region Private methods
        string GetTCPKeyFor(ModbusConnectionModel connectionModel)
        {
            return $"{connectionModel}";
        }

        /// <summary>
        /// Returns null when creation fails, including when Add throws on a duplicate key. It also
        /// returns null for any connection type other than Serial or TCP.
        /// </summary>
        SELROVIAModbusMaster MakeModbusMasterFor(ModbusConnectionModel connectionModel)
        {
            try
            {
                if (connectionModel.ConnectionType == EModbusConnection.Serial)
                {
                    SerialModbusMaster serialMaster = new SerialModbusMaster(connectionModel);

                    MasterDict.Add(connectionModel.ComPort, serialMaster);

                    return serialMaster;
                }
                else if (connectionModel.ConnectionType == EModbusConnection.TCP)
                {
                    TCPModbusMaster tcpMaster = new TCPModbusMaster(connectionModel);

                    MasterDict.Add(GetTCPKeyFor(connectionModel), tcpMaster);

                    return tcpMaster;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
        #endregion


        #region Public methods
        public SELROVIAModbusMaster GetModbusMasterFor(ModbusConnectionModel connectionModel)
        {
            // Serial masters are keyed by COM port, so all devices on one port share a master. TCP
            // masters are keyed by the connection model's string form.
            if (connectionModel.ConnectionType == EModbusConnection.Serial && connectionModel.ComPort != null && MasterDict.ContainsKey(connectionModel.ComPort))
            {
                return MasterDict[connectionModel.ComPort];
            }
            else if (connectionModel.ConnectionType == EModbusConnection.TCP && connectionModel.IPAddress != null && MasterDict.ContainsKey(GetTCPKeyFor(connectionModel)))
            {
                return MasterDict[GetTCPKeyFor(connectionModel)];
            }

            // A null ComPort or IPAddress skips the lookup and goes straight to creating a master.
            return MakeModbusMasterFor(connectionModel);
        }
        #endregion
    }
}
