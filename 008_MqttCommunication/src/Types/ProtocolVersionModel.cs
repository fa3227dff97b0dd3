/*
 * Pairs a display text with an MQTT protocol version so a selection list can show one and store
 * the other; both are fixed at construction.
 */
using MQTTnet.Formatter;

namespace MqttCommunication.Types
{
    public sealed class ProtocolVersionModel
    {
        public ProtocolVersionModel(string displayName, MqttProtocolVersion protocolVersion)
        {
            DisplayName = displayName;
            Value = protocolVersion;
        }
        
        public string DisplayName { get; }

        public MqttProtocolVersion Value { get; }
    }
}
