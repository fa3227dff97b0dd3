/*
 * Runs MqttClientService against an MQTTnet server started on loopback before each test and
 * stopped after it, through IAsyncLifetime. Each test instance takes its own free port for the
 * broker. The tests cover publish and subscribe between two services, a connect that fails, and a
 * reconnect after the broker drops the client. The Broker alias separates the server assembly's
 * MQTTnet types from the client's MQTTnet namespaces that are imported alongside them.
 */
extern alias Broker;
using System;
using System.Buffers;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Broker::MQTTnet.Server;
using MqttCommunication;
using MqttCommunication.Publish_;
using MqttCommunication.Service;
using MqttCommunication.Subscription;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Xunit;

namespace VelvaNix.Tests.Mqtt
{
    /// <summary>
    /// 008's client service against a real broker (MQTTnet.Server, in-process on 127.0.0.1), with
    /// connections as the program stores them. A LiveMqttDevice on a stored connection, whose
    /// register messages become its values and are recorded, is in tests/App/Data/RecordingTests.cs.
    /// </summary>
    public class MqttBrokerTests : IAsyncLifetime
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// This port is found once per test instance, so each test's broker gets its own.
        /// </summary>
        private readonly int _port = FreePort();
        private MqttServer _broker;

        public Task InitializeAsync()
        {
            // The broker is bound to loopback only, on the port chosen for this test.
            _broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
                .WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(_port).Build());
            return _broker.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _broker.StopAsync();
            _broker.Dispose();
        }

        /// <summary>
        /// Binding port 0 lets the system assign a free port; the listener is then stopped, which
        /// releases the port for the caller to use.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Protocol 3.1.1 is the default; ClientId comes from the model and is used later to check
        /// the receiver and to drop the client.
        /// </summary>
        private MqttConnectionControlModel Connection(MqttProtocolVersion version = MqttProtocolVersion.V311)
            => new MqttConnectionControlModel { Host = "127.0.0.1", Port = _port, ProtocolVersion = version };

        /// <summary>
        /// Asserts the connection here, so each test starts with a connected service.
        /// </summary>
        private static async Task<MqttClientService> Connected(MqttConnectionControlModel connection)
        {
            var service = new MqttClientService();
            await service.Connect(connection);
            Assert.True(service.IsConnected);
            return service;
        }

        [Fact]
        public async Task PublishFromTheProgramReachesASecondClient()
        {
            var subscriberConnection = Connection(MqttProtocolVersion.V500);
            var subscriber = await Connected(subscriberConnection);
            // The task carries the client id, the topic and the payload text of the first message.
            var received = new TaskCompletionSource<(string, string, string)>();
            subscriber.ApplicationMessageReceivedAsync += args =>
            {
                received.TrySetResult((args.ClientId, args.ApplicationMessage.Topic, Encoding.UTF8.GetString(args.ApplicationMessage.Payload.ToArray())));
                return Task.CompletedTask;
            };
            // The "+" matches exactly one topic level, so "selrovia/logger/command" is delivered.
            await subscriber.Subscribe(new MqttSubscriptionItem { Topic = "selrovia/+/command", QualityOfServiceLevel = MqttQualityOfServiceLevel.ExactlyOnce });

            var publisher = await Connected(Connection(MqttProtocolVersion.V500));
            await publisher.Publish(new MqttPublishItem { Topic = "selrovia/logger/command", Payload = "start", QualityOfServiceLevel = MqttQualityOfServiceLevel.ExactlyOnce });

            // The id is the receiving client's: LiveMqttDevice keeps only messages for its own.
            Assert.Equal((subscriberConnection.ClientId, "selrovia/logger/command", "start"), await received.Task.WaitAsync(Wait));
        }

        [Fact]
        public async Task WrongBrokerPortEndsInTheConnectionErrorPath()
        {
            var connection = Connection();
            // A fresh free port has no broker listening on it, so the connect is refused.
            connection.Port = FreePort();
            var service = new MqttClientService();
            var disconnected = new TaskCompletionSource<bool>();
            // The handler is attached before Connect so that the disconnect raised by the failed
            // attempt is not missed.
            service.Disconnected += (sender, args) => disconnected.TrySetResult(true);

            // ThrowsAnyAsync also accepts types derived from SocketException.
            await Assert.ThrowsAnyAsync<SocketException>(() => service.Connect(connection));

            // A failed attempt is reported as a disconnect too: a live device tries again on it.
            await disconnected.Task.WaitAsync(Wait);
            Assert.False(service.IsConnected);
        }

        [Fact]
        public async Task DroppedConnectionIsTakenUpAgainWithTheStoredSettings()
        {
            var connection = Connection();
            var service = await Connected(connection);
            var dropped = new TaskCompletionSource<bool>();
            // The handler is attached before the drop, for the same reason as in the
            // failed-connect test.
            service.Disconnected += (sender, args) => dropped.TrySetResult(true);

            // The broker ends the session for this client's id, which raises Disconnected on the
            // service.
            await _broker.DisconnectClientAsync(connection.ClientId, Broker::MQTTnet.Protocol.MqttDisconnectReasonCode.NormalDisconnection);
            await dropped.Task.WaitAsync(Wait);
            Assert.False(service.IsConnected);

            // Takes no arguments, so it reuses the settings given to the earlier Connect.
            await service.ReconnectAsync();
            Assert.True(service.IsConnected);
        }
    }
}
