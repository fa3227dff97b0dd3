using MQTTnet.Protocol;

namespace MqttCommunication.Publish_
{
    /// <summary>
    /// One message the user publishes through a connection: topic, text payload and QoS.
    /// </summary>
    public class MqttPublishItem
    {
        /// <summary>
        /// The ID of the connection it is published through.
        /// </summary>
        public int ClientId { get; set; }

        public string Topic { get; set; }

        public string Payload { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; } = MqttQualityOfServiceLevel.AtLeastOnce;
    }
}
