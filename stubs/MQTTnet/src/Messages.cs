// Stand-in for MQTTnet 5's message, option and result types, written from the callers in
// 008_MqttCommunication: what is published or received, what is subscribed, and what the broker
// answered to a connect or a subscription.
using System;
using System.Buffers;
using System.Collections.Generic;
using MQTTnet.Packets;
using MQTTnet.Protocol;

namespace MQTTnet.Packets
{
    public class MqttTopicFilter
    {
        public string Topic { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

        public bool NoLocal { get; set; }

        public bool RetainAsPublished { get; set; }

        public MqttRetainHandling RetainHandling { get; set; }
    }
}

namespace MQTTnet.Adapter
{
    /// <summary>The broker refused the connection (its CONNACK carried no success code).</summary>
    public class MqttConnectingFailedException : Exception
    {
        public MqttConnectingFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace MQTTnet
{
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }

        public ReadOnlySequence<byte> Payload { get; set; }

        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }

        public bool Retain { get; set; }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessageReceivedEventArgs(string clientId, MqttApplicationMessage applicationMessage)
        {
            ClientId = clientId;
            ApplicationMessage = applicationMessage;
        }

        /// <summary>The id of the receiving client.</summary>
        public string ClientId { get; }

        public MqttApplicationMessage ApplicationMessage { get; }

        public MqttApplicationMessageReceivedReasonCode ReasonCode { get; set; } = MqttApplicationMessageReceivedReasonCode.Success;

        public bool IsHandled { get; set; }
    }

    public class MqttClientConnectResult
    {
        public MqttClientConnectResultCode ResultCode { get; set; }

        /// <summary>MQTT 5 only: the reason the broker gave.</summary>
        public string ReasonString { get; set; }

        /// <summary>The broker still held a session for this client id.</summary>
        public bool IsSessionPresent { get; set; }
    }

    public class MqttClientConnectedEventArgs : EventArgs
    {
        public MqttClientConnectedEventArgs(MqttClientConnectResult connectResult) => ConnectResult = connectResult;

        public MqttClientConnectResult ConnectResult { get; }
    }

    /// <summary>Raised when a connection ends or a connect attempt fails.</summary>
    public class MqttClientDisconnectedEventArgs : EventArgs
    {
        public MqttClientDisconnectedEventArgs(bool clientWasConnected, Exception exception)
        {
            ClientWasConnected = clientWasConnected;
            Exception = exception;
        }

        public bool ClientWasConnected { get; }

        public Exception Exception { get; }
    }

    public class MqttClientSubscribeOptions
    {
        public List<MqttTopicFilter> TopicFilters { get; set; } = new List<MqttTopicFilter>();
    }

    public class MqttClientUnsubscribeOptions
    {
        public List<string> TopicFilters { get; set; } = new List<string>();
    }

    public class MqttClientSubscribeResult
    {
        public MqttClientSubscribeResult(IReadOnlyCollection<MqttClientSubscribeResultItem> items) => Items = items;

        public IReadOnlyCollection<MqttClientSubscribeResultItem> Items { get; }
    }

    public class MqttClientSubscribeResultItem
    {
        public MqttClientSubscribeResultItem(MqttTopicFilter topicFilter, MqttClientSubscribeResultCode resultCode)
        {
            TopicFilter = topicFilter;
            ResultCode = resultCode;
        }

        public MqttTopicFilter TopicFilter { get; }

        public MqttClientSubscribeResultCode ResultCode { get; }
    }
}
