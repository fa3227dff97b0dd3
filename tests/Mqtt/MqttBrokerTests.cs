extern alias Broker;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Broker::MQTTnet.Server;
using ClientModels.Models;
using MqttCommunication;
using MqttCommunication.Collections;
using MqttCommunication.Models;
using MqttCommunication.Publish_;
using MqttCommunication.Service;
using MqttCommunication.Subscription;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using SELROVIA.Modbus.Helper;
using Xunit;

namespace VelvaNix.Tests.Mqtt
{
    /// <summary>
    /// 008's client service against a real broker (MQTTnet.Server, in-process on 127.0.0.1), with
    /// connections as the program stores them and the device description shipped in
    /// 007_SELROVIAModbus/DeviceDescriptions (ModbusLogger.json, device type 1).
    /// </summary>
    [Collection("Device descriptions")] // shares the description folder with tests/Modbus
    public class MqttBrokerTests : IAsyncLifetime
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly int _port = FreePort();
        private MqttServer _broker;

        static MqttBrokerTests()
        {
            // As the program at its start: the descriptions where the code reads them, and the
            // settings (read by every value update) as a fresh SettingsModel, since the program's
            // repository (010's SQLRepository) is not built yet.
            Directory.CreateDirectory(ValuesJsonParser.GetModbusPath());
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "DeviceDescriptions")))
                File.Copy(file, Path.Combine(ValuesJsonParser.GetModbusPath(), Path.GetFileName(file)), true);
            var instance = typeof(SettingsModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            if (instance.GetValue(null) == null)
                instance.SetValue(null, new SettingsModel());
            JsonLookUpHelper.LoadDevices();
        }

        public Task InitializeAsync()
        {
            _broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
                .WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(_port).Build());
            return _broker.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _broker.StopAsync();
            _broker.Dispose();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private MqttConnectionControlModel Connection(MqttProtocolVersion version = MqttProtocolVersion.V311)
            => new MqttConnectionControlModel { Host = "127.0.0.1", Port = _port, ProtocolVersion = version };

        private static async Task<MqttClientService> Connected(MqttConnectionControlModel connection)
        {
            var service = new MqttClientService();
            await service.Connect(connection);
            Assert.True(service.IsConnected);
            return service;
        }

        [Fact]
        public async Task RegisterMessagesFromTheBrokerBecomeValuesThroughTheDeviceDescription()
        {
            var logger = await Connected(Connection());
            var payloads = new List<byte[]>();
            var both = new TaskCompletionSource<bool>();
            logger.ApplicationMessageReceivedAsync += args =>
            {
                lock (payloads)
                {
                    payloads.Add(args.ApplicationMessage.Payload.ToArray());
                    if (payloads.Count == 2)
                        both.TrySetResult(true);
                }
                return Task.CompletedTask;
            };
            Assert.Single((await logger.Subscribe(new MqttSubscriptionItem { Topic = "selrovia/logger" })).Items);

            // Register 6 holds the device type (1: the Modbus logger), 7 its error word; then
            // pressure (0) and temperature (2).
            var sender = await Connected(Connection());
            await sender.Publish(new MqttPublishItem { Topic = "selrovia/logger", Payload = "{\"D\":\"13/12/2026 14:05:09\",\"R\":6,\"data\":[1,305419896]}" });
            await sender.Publish(new MqttPublishItem { Topic = "selrovia/logger", Payload = "{\"D\":\"13/12/2026 14:05:10\",\"R\":0,\"data\":[1013.25,0,21.5]}" });
            await both.Task.WaitAsync(Wait);

            // What LiveMqttDevice does with each message: the first names the device.
            var values = new LiveMqttValuesCollection(null);
            var first = new MqttResceivedMessageItem(null, values, payloads[0]);
            new MqttResceivedMessageItem(first.SelectedDevice, values, payloads[1]);

            Assert.Equal("Modbus logger", first.SelectedDevice.Name);
            var byAddress = values.ToDictionary(value => value.StartAddress);
            Assert.Equal(new[] { 0, 2, 7 }, byAddress.Keys.OrderBy(address => address));
            var pressure = Assert.IsType<FloatMqttValue>(byAddress[0]);
            Assert.Equal(("Pressure", "hPa", 2u), (pressure.Name, pressure.Unit, pressure.Digits));
            Assert.Equal(1013.25, pressure.ValueList.Single().Value);
            Assert.Equal(new DateTime(2026, 12, 13, 14, 5, 10), pressure.GetLastDate);
            Assert.Equal(21.5, byAddress[2].ValueList.Single().Value);
            Assert.Equal("12345678", Assert.IsType<Hex32MqttValue>(byAddress[7]).FormatedValue);
        }

        [Fact]
        public async Task PublishFromTheProgramReachesASecondClient()
        {
            var subscriberConnection = Connection(MqttProtocolVersion.V500);
            var subscriber = await Connected(subscriberConnection);
            var received = new TaskCompletionSource<(string, string, string)>();
            subscriber.ApplicationMessageReceivedAsync += args =>
            {
                received.TrySetResult((args.ClientId, args.ApplicationMessage.Topic, Encoding.UTF8.GetString(args.ApplicationMessage.Payload.ToArray())));
                return Task.CompletedTask;
            };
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
            connection.Port = FreePort();
            var service = new MqttClientService();
            var disconnected = new TaskCompletionSource<bool>();
            service.Disconnected += (sender, args) => disconnected.TrySetResult(true);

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
            service.Disconnected += (sender, args) => dropped.TrySetResult(true);

            await _broker.DisconnectClientAsync(connection.ClientId, Broker::MQTTnet.Protocol.MqttDisconnectReasonCode.NormalDisconnection);
            await dropped.Task.WaitAsync(Wait);
            Assert.False(service.IsConnected);

            await service.ReconnectAsync();
            Assert.True(service.IsConnected);
        }
    }
}
