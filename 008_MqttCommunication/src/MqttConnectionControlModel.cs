/*
 * Holds the settings for one MQTT broker connection as a SQLite row, with defaults for host, port,
 * timeout, keep-alive, clean session and client ID. Repo is marked Ignore, so it is not stored as
 * a column. It must be set through the constructor or the property before SaveToRepo or
 * DeleteFromRepo can do anything. ID tells whether the row has been stored.
 */
using MqttCommunication.Interface;
using MqttCommunication.Types;
using MQTTnet;
using MQTTnet.Formatter;
using SQLite;
using System;
using System.Security.Authentication;

namespace MqttCommunication
{
    public class MqttConnectionControlModel : DatabaseClasses.IDBObject
    {
        [Ignore] public IMqttRepository Repo { get; set; }

        public MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;

        #region fields with default values

        private string _host = "test.mosquitto.org";
        private int _port = 1883;
        private int _communicationTimeout = 10;
        /// <summary>
        /// Each instance gets a new GUID-based client ID, so two new models never share one; a
        /// value set through ClientId replaces it.
        /// </summary>
        private string _clientId = $"SELROVIA_ID-{Guid.NewGuid()}";

        #endregion fields with default values

        public int KeepAliveInterval { get; set; } = 60;

        public bool CleanSession { get; set; } = true;

        /// <summary>
        /// Parameterless constructor, as SQLite-net needs to build rows; such an instance has no
        /// Repo until one is assigned.
        /// </summary>
        public MqttConnectionControlModel()
        {
        }

        public MqttConnectionControlModel(IMqttRepository repo)
        {
            Repo = repo;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Host
        {
            get => _host;
            set => _host = value;
        }

        public int Port
        {
            get => _port;
            set => _port = value;
        }

        public int CommunicationTimeout
        {
            get => _communicationTimeout;
            set => _communicationTimeout = value;
        }

        public string ClientId
        {
            get => _clientId;
            set => _clientId = value;
        }

        public string User { get; set; }

        public string Password { get; set; }

        public bool RequestProblemInformation { get; set; }
        public bool RequestResponseInformation { get; set; }
        public Transport Transport { get; set; }
        public SslProtocols TlsVersion { get; set; }

        #region IDBObject

        /// <summary>
        /// ID stays 0 until the auto-increment key is assigned, so zero means not yet stored.
        /// </summary>
        [Ignore] public bool IsSavedInDB => ID != 0;

        public bool SaveToRepo()
        {
            // Returns false without a repository; otherwise success means the repository reported
            // at least one affected row.
            return Repo != null && Repo.SaveObject(this, true, false) > 0;
        }

        public bool DeleteFromRepo()
        {
            return Repo != null && Repo.DeleteObject(this) > 0;
        }

        #endregion IDBObject
    }
}
