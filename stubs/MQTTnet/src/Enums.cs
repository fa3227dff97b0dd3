// Stand-in for MQTTnet 5's enums, written from the callers in 008_MqttCommunication and 010: the
// protocol versions, QoS levels and retain handling stored with a connection or subscription, and the
// result codes of a connect, a subscription and a received message. Values are those on the wire.
namespace MQTTnet.Formatter
{
    public enum MqttProtocolVersion
    {
        Unknown = 0,
        V310 = 3,
        V311 = 4,
        V500 = 5
    }
}

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel
    {
        AtMostOnce = 0,
        AtLeastOnce = 1,
        ExactlyOnce = 2
    }

    public enum MqttRetainHandling
    {
        SendAtSubscribe = 0,
        SendAtSubscribeIfNewSubscriptionOnly = 1,
        DoNotSendOnSubscribe = 2
    }
}

namespace MQTTnet
{
    /// <summary>MQTT 5 CONNACK reason codes; an MQTT 3 return code is mapped onto them.</summary>
    public enum MqttClientConnectResultCode
    {
        Success = 0,
        UnspecifiedError = 128,
        UnsupportedProtocolVersion = 132,
        ClientIdentifierNotValid = 133,
        BadUserNameOrPassword = 134,
        NotAuthorized = 135,
        ServerUnavailable = 136
    }

    public enum MqttClientSubscribeResultCode
    {
        GrantedQoS0 = 0,
        GrantedQoS1 = 1,
        GrantedQoS2 = 2,
        UnspecifiedError = 128
    }

    public enum MqttApplicationMessageReceivedReasonCode
    {
        Success = 0
    }
}
