using MqttCommunication.Publish_;
using MqttCommunication.Subscription;
using MqttCommunication.Types;
using MQTTnet;
using MQTTnet.Packets;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;

namespace MqttCommunication.Service
{
    /// <summary>
    /// Owns the MQTT client of one broker connection: connects with the stored connection
    /// settings, subscribes and unsubscribes the stored subscriptions, publishes, and passes on
    /// what the broker sends. Connected and Disconnected are plain delegates, so a device drops all
    /// its handlers by assigning null.
    /// </summary>
    public class MqttClientService
    {
        private readonly IMqttClient _client;

        /// <summary>
        /// Raised with the MqttClientConnectedEventArgs of each successful connect.
        /// </summary>
        public EventHandler Connected;

        /// <summary>
        /// Raised when the connection ends and when a connect attempt fails.
        /// </summary>
        public EventHandler Disconnected;

        public event Func<MqttApplicationMessageReceivedEventArgs, Task> ApplicationMessageReceivedAsync;

        public MqttClientService()
        {
            _client = new MqttClientFactory().CreateMqttClient();
            _client.ConnectedAsync += args =>
            {
                Connected?.Invoke(this, args);
                return Task.CompletedTask;
            };
            _client.DisconnectedAsync += args =>
            {
                Disconnected?.Invoke(this, args);
                return Task.CompletedTask;
            };
            _client.ApplicationMessageReceivedAsync += args => ApplicationMessageReceivedAsync?.Invoke(args) ?? Task.CompletedTask;
        }

        public bool IsConnected => _client.IsConnected;

        public Task<MqttClientConnectResult> Connect(MqttConnectionControlModel connection)
        {
            var options = new MqttClientOptionsBuilder()
                .WithClientId(connection.ClientId)
                .WithProtocolVersion(connection.ProtocolVersion)
                .WithKeepAlivePeriod(TimeSpan.FromSeconds(connection.KeepAliveInterval))
                .WithCleanSession(connection.CleanSession)
                .WithTimeout(TimeSpan.FromSeconds(connection.CommunicationTimeout))
                .WithRequestProblemInformation(connection.RequestProblemInformation)
                .WithRequestResponseInformation(connection.RequestResponseInformation);

            if (!string.IsNullOrEmpty(connection.User))
                options.WithCredentials(connection.User, connection.Password);

            if (connection.Transport == Transport.WebSocket)
                options.WithWebSocketServer(o => o.WithUri($"{connection.Host}:{connection.Port}/mqtt"));
            else
                options.WithTcpServer(connection.Host, connection.Port);

            // SslProtocols.None is the connection editor's "no TLS".
            if (connection.TlsVersion != SslProtocols.None)
                options.WithTlsOptions(o => o.UseTls().WithSslProtocols(connection.TlsVersion));

            return _client.ConnectAsync(options.Build());
        }

        public Task Disconnect() => _client.DisconnectAsync();

        /// <summary>
        /// Connects again with the settings of the last Connect.
        /// </summary>
        public Task ReconnectAsync() => _client.ReconnectAsync();

        public Task<MqttClientSubscribeResult> SubscribeAsync(IEnumerable<MqttSubscriptionItem> subscriptions)
            => _client.SubscribeAsync(new MqttClientSubscribeOptions { TopicFilters = subscriptions.Select(ToTopicFilter).ToList() });

        public Task<MqttClientSubscribeResult> Subscribe(MqttSubscriptionItem subscription) => SubscribeAsync(new[] { subscription });

        public Task Unsubscribe(string topic) => _client.UnsubscribeAsync(new MqttClientUnsubscribeOptions { TopicFilters = { topic } });

        /// <summary>
        /// The payload goes as UTF-8 text.
        /// </summary>
        public Task Publish(MqttPublishItem publishItem) => _client.PublishAsync(new MqttApplicationMessage
        {
            Topic = publishItem.Topic,
            Payload = new ReadOnlySequence<byte>(Encoding.UTF8.GetBytes(publishItem.Payload ?? string.Empty)),
            QualityOfServiceLevel = publishItem.QualityOfServiceLevel
        });

        private static MqttTopicFilter ToTopicFilter(MqttSubscriptionItem subscription) => new MqttTopicFilter
        {
            Topic = subscription.Topic,
            QualityOfServiceLevel = subscription.QualityOfServiceLevel,
            NoLocal = subscription.NoLocal,
            RetainAsPublished = subscription.RetainAsPublished,
            RetainHandling = subscription.RetainHandling
        };
    }
}
