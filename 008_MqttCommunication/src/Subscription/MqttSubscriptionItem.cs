/*
 * Stores one topic subscription as a SQLite row: the topic filter, a quality of service defaulting
 * to at least once, the MQTT 5 subscription options and an integer ClientId column.
 */
using DatabaseClasses;
using MQTTnet;
using MQTTnet.Protocol;
using SQLite;

namespace MqttCommunication.Subscription
{
    public class MqttSubscriptionItem : IDBObject
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string Topic { get; set; } = string.Empty;

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; } = MqttQualityOfServiceLevel.AtLeastOnce;

        public int ClientId { get; set; }

        public bool NoLocal { get; set; }
        public bool RetainAsPublished { get; set; }
        public MQTTnet.Protocol.MqttRetainHandling RetainHandling { get; set; }

        #region IDBObject

        /// <summary>
        /// Counts as stored once the auto-increment key is positive.
        /// </summary>
        [Ignore] public bool IsSavedInDB => ID > 0;

        /// <summary>
        /// Only a non-empty topic is required; no other field is checked.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(Topic))
                return false;

            return true;
        }

        #endregion IDBObject
    }
}
