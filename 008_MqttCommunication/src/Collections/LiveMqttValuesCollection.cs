using DatabaseClasses;
using SELROVIA.Modbus;
using SELROVIA.Modbus.Interfaces;
using System.Collections.Generic;

namespace MqttCommunication.Collections
{
    /// <summary>
    /// The values of an MQTT device: added as messages name new registers (live), or built from the
    /// stored device description and filled from the stored blobs (saved measurement).
    /// </summary>
    public class LiveMqttValuesCollection : LiveValueCollection
    {
        public LiveMqttValuesCollection(IBlobRepository repo) : base(new List<IModbusValue>(), repo)
        {
        }

        public LiveMqttValuesCollection(IEnumerable<IModbusValue> values, IBlobRepository repo) : base(values, repo)
        {
        }

        /// <summary>
        /// Blob type ID of MQTT value rows (the Modbus live values use 205).
        /// </summary>
        protected override int GetTypeID() => 405;
    }
}
