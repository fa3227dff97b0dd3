extern alias Broker;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Broker::MQTTnet.Server;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using DatabaseClasses;
using MqttCommunication;
using MqttCommunication.Collections;
using MqttCommunication.Devices;
using MqttCommunication.Models;
using MqttCommunication.Publish_;
using MqttCommunication.Service;
using MqttCommunication.Subscription;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using VelvaNix.Helper;
using VelvaNix.Service;
using VelvaNix.Tests.Mqtt;
using Xunit;
using LoggerStandIn = ModbusDevice.ModbusTcpDeviceStandIn;

namespace VelvaNix.Tests.App.Data
{
    /// <summary>
    /// Recording from a Modbus logger (the stand-in in stubs/ModbusDevice) and from an MQTT device
    /// (messages through an in-process MQTTnet broker) into the program's database: the devices
    /// come from their stored connections through ModbusService/MqttService, log while the user's
    /// start/stop is on, and the recording is read back as the measurement list makes it
    /// (SavedModbusDevice, SavedMqttDevice). Device description: ModbusLogger.json (device type 1).
    /// An MQTT device whose broker cannot be reached stops trying again once disconnected.
    /// </summary>
    [Collection("Device descriptions")] // shares the description folder with tests/Modbus and tests/Mqtt
    public class RecordingTests
    {
        [Fact]
        public Task Modbus_logger_records_to_the_database_and_is_read_back() =>
            WpfHost.Run(typeof(Recording), nameof(Recording.Modbus_logger_records_to_the_database_and_is_read_back));

        [Fact]
        public Task Mqtt_device_records_its_register_messages_and_is_read_back() =>
            WpfHost.Run(typeof(Recording), nameof(Recording.Mqtt_device_records_its_register_messages_and_is_read_back));

        [Fact]
        public Task Mqtt_device_without_its_broker_stops_retrying_once_disconnected() =>
            WpfHost.Run(typeof(Recording), nameof(Recording.Mqtt_device_without_its_broker_stops_retrying_once_disconnected));
    }

    internal sealed class Recording
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        public Recording()
        {
            // What the program does at its start (App).
            DeviceDescriptionHelper.InstallMissingDeviceDescriptions();
        }

        private static async Task Until(Func<bool> condition)
        {
            for (var waited = TimeSpan.Zero; !condition(); waited += TimeSpan.FromMilliseconds(50))
            {
                if (waited > Wait) throw new TimeoutException();
                await Task.Delay(50);
            }
        }

        private static ushort[] Words(float value)
        {
            var bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            return new[] { (ushort)(bits >> 16), (ushort)bits };
        }

        public async Task Modbus_logger_records_to_the_database_and_is_read_back()
        {
            var repo = AppDatabase.Repo;
            using var logger = new LoggerStandIn(IPAddress.Loopback, 0);
            logger.SetInputRegisters(0, Words(1013.25f).Concat(new ushort[] { 215, 0, 1, 0, 2, 0, 0 }).ToArray());
            var connection = new ModbusConnectionModel { Name = "Modbus logger", ConnectionType = EModbusConnection.TCP, IPAddress = "127.0.0.1", Port = logger.Port, SlaveID = 1, Repo = repo };
            Assert.True(connection.SaveToRepo());

            var device = (LiveModbusDevice)(await ModbusService.LoadModbusDevicesFromDataBaseAsync())
                .Single(d => ((LiveModbusDevice)d).ConnectionModel.ID == connection.ID);
            await Until(() => device.LiveValues != null);
            var connected = new TaskCompletionSource<IMRUDeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            await device.Connect(d => connected.TrySetResult(d), e => connected.TrySetException(e));
            await connected.Task.WaitAsync(Wait);
            Assert.Equal(DeviceState.Connected, device.DeviceState);

            // Start (as ModbusMeasurementViewModel.StartStopCommand: every second), two readings, stop.
            device.StartStopLogging(null, () => 1000, null);
            Assert.Equal(DeviceState.Logging, device.DeviceState);
            var date = device.MeasurementDate.BlobModel.ID;
            await Until(() => repo.GetBlobsWithTypIDAndRefID(205, date, true).Count() >= 2);
            device.StartStopLogging(null, () => 1000, null);
            Assert.Equal(DeviceState.Connected, device.DeviceState);
            // Disconnected while logging: the logging ends with its timer and real-time priority,
            // and a read asked for afterwards sends nothing (an error would end up on the UI thread).
            device.StartStopLogging(null, () => 1000, null);
            device.Disconnect();
            Assert.Equal(DeviceState.Disconnected, device.DeviceState);
            Assert.Equal(ProcessPriorityClass.Normal, Process.GetCurrentProcess().PriorityClass);
            device.GetLiveValues();
            await Task.Delay(500);
            device.Dispose();

            // Read back as the measurement list and the saved Modbus view do.
            var loaded = new TaskCompletionSource<IMeasurementContainer>(TaskCreationOptions.RunContinuationsAsynchronously);
            var saved = new SavedModbusDevice(repo, new ModbusDate(repo) { BlobModel = repo.GetObjectWithID<DBBlobModel>(date) }, true, c => loaded.TrySetResult(c));
            await Until(() => saved.LiveValues != null);
            saved.LoadValues();
            await loaded.Task.WaitAsync(Wait);
            Assert.Equal("Modbus logger", saved.Name);
            var pressure = saved.AllValues.Single(v => v.Name == "Pressure");
            Assert.True(pressure.ValueList.Count >= 2);
            Assert.All(pressure.ValueList, v => Assert.Equal(1013.25, v.Value));
            Assert.All(saved.AllValues.Single(v => v.Name == "Temperature").ValueList, v => Assert.Equal(21.5, v.Value, 6));

            // A load cancelled, as the saved view cancels it when another device is chosen, ends.
            saved.LiveValues.LoadFromRepo(date);
            saved.LiveValues.CancelLoading();
            await Until(() => !saved.LiveValues.IsLoading);
        }

        public async Task Mqtt_device_records_its_register_messages_and_is_read_back()
        {
            var repo = AppDatabase.Repo;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
                .WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build());
            await broker.StartAsync();

            // A stored connection with its subscription, as the MQTT settings save them.
            var connection = new MqttConnectionControlModel(repo) { Host = "127.0.0.1", Port = port };
            Assert.True(connection.SaveToRepo());
            Assert.True(repo.SaveSubscription(new MqttSubscriptionItem { Topic = "selrovia/logger", ClientId = connection.ID }));
            var devices = new MqttDeviceCollection();
            await MqttService.LoadDevices(devices, null);
            var device = (LiveMqttDevice)devices.Devices.Single(d => ((LiveMqttDevice)d).ConnectionControl.ID == connection.ID);
            var subscribed = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            broker.ClientSubscribedTopicAsync += e => { subscribed.TrySetResult(e.ClientId + " " + e.TopicFilter.Topic); return Task.CompletedTask; };
            var connected = new TaskCompletionSource<IMRUDeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            await device.Connect(d => connected.TrySetResult(d), e => connected.TrySetException(e));
            await connected.Task.WaitAsync(Wait);
            Assert.Equal(connection.ClientId + " selrovia/logger", await subscribed.Task.WaitAsync(Wait));

            // The device's messages: register 6 names the device type (1), then pressure and temperature.
            var sender = new MqttClientService();
            await sender.Connect(new MqttConnectionControlModel { Host = "127.0.0.1", Port = port });
            // One message at a time, as a device sends its readings.
            var received = 0;
            device.MessageReceived += (s, e) => Interlocked.Increment(ref received);
            async Task Publish(string payload)
            {
                var before = Volatile.Read(ref received);
                await sender.Publish(new MqttPublishItem { Topic = "selrovia/logger", Payload = payload });
                await Until(() => Volatile.Read(ref received) > before);
            }
            await Publish("{\"D\":\"13/12/2026 14:05:09\",\"R\":6,\"data\":[1,3405643777]}");
            await Publish("{\"D\":\"13/12/2026 14:05:10\",\"R\":0,\"data\":[1013.25,0,21.5]}");
            Assert.Equal("Modbus logger", device.Name);
            var live = device.LiveValues.ToDictionary(value => value.StartAddress);
            Assert.Equal(new[] { 0, 2, 7 }, live.Keys.OrderBy(address => address));
            var pressure = Assert.IsType<FloatMqttValue>(live[0]);
            Assert.Equal(("Pressure", "hPa", 1013.25), (pressure.Name, pressure.Unit, pressure.ValueList.Single().Value));
            Assert.Equal("cafe0001", Assert.IsType<Hex32MqttValue>(live[7]).FormatedValue);
            await Until(() => device.TableValues != null); // the live table's values
            Assert.True(device.CanStartLogging);

            // Start, two messages while logging, stop (MqttMeasurementViewModel.StartStopCommand).
            device.StartStopLogging();
            Assert.Equal(DeviceState.Logging, device.DeviceState);
            var date = device.MeasurementDate.BlobModel.ID;
            await Publish("{\"D\":\"13/12/2026 14:05:11\",\"R\":0,\"data\":[1014.5,0,22.0]}");
            await Publish("{\"D\":\"13/12/2026 14:05:12\",\"R\":0,\"data\":[1015.75,0,22.5]}");
            device.StartStopLogging();
            Assert.Equal(DeviceState.Stopped, device.DeviceState);
            device.Disconnect();
            await sender.Disconnect();

            // Read back as the measurement list and the saved MQTT view do.
            var saved = new SavedMqttDevice(repo, new MqttDate(repo) { BlobModel = repo.GetObjectWithID<DBBlobModel>(date) }, true);
            await Until(() => saved.LiveValues != null);
            var loaded = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            saved.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(saved.IsBusy) && !saved.IsBusy) loaded.TrySetResult(true); };
            saved.LoadValues();
            await loaded.Task.WaitAsync(Wait);
            Assert.Equal("Modbus logger", saved.Name);
            var recorded = saved.AllValues.Single(v => v.Name == "Pressure");
            Assert.Equal(new[] { 1014.5, 1015.75 }, recorded.ValueList.Select(v => v.Value).TakeLast(2));
            Assert.Equal(new DateTime(2026, 12, 13, 14, 5, 12), recorded.ValueList.Last().Date);
            await broker.StopAsync();
        }

        public async Task Mqtt_device_without_its_broker_stops_retrying_once_disconnected()
        {
            var connection = new MqttConnectionControlModel(AppDatabase.Repo) { Host = "127.0.0.1", Port = MqttBrokerTests.FreePort() };
            var device = new LiveMqttDevice(connection, AppDatabase.Repo);
            var failed = new TaskCompletionSource<Exception>(TaskCreationOptions.RunContinuationsAsynchronously);
            await device.Connect(null, e => failed.TrySetResult(e));
            await failed.Task.WaitAsync(Wait);

            // The failed attempt started the retries (one each 2 s); the device list counts only
            // Disconnected devices as free.
            device.Disconnect();
            Assert.Equal(DeviceState.Disconnected, device.DeviceState);
            await Task.Delay(3000);
            Assert.Equal(DeviceState.Disconnected, device.DeviceState);
        }
    }
}
