/*
 * Drives Bluetooth discovery, connection and command exchange against an AnalyserStandIn listening
 * on loopback, which DevicesInRange lists as a device whose name is built from its port. The
 * public class only forwards each fact to WpfHost.Run, which runs the matching BluetoothTransport
 * method on the UI thread in a new instance and disposes it afterwards. Every body begins with
 * FindAndConnect, which scans through a BTDeviceCollection, waits for the named device to appear
 * in CollectionChanged, and then connects to it. Send attaches one command to a DeviceConnector
 * and returns a task that the command's answer event completes or its ErrorOccurred fails.
 */
using Analyser;
using BTCommandCommunication;
using ClientModels.Models;
using CommandCommunication;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using DadexModels.Model.Commands;
using GalaSoft.MvvmLight.Threading;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Tools.Interfaces;
using Xunit;

namespace VelvaNix.Tests.Transport
{
    /// <summary>
    /// 001's Bluetooth classes over the analyser stand-in, which the 32feet stand-in has in range
    /// on a loopback port; 003's DeviceConnector sends 004's commands through them. They run in the
    /// WPF host, where 001 hands its work to the UI thread through MVVM Light's DispatcherHelper.
    /// </summary>
    public class BluetoothTransportTests
    {
        /// <summary>
        /// Each fact passes the body's type and method name, so the names must match methods of
        /// BluetoothTransport.
        /// </summary>
        [Fact]
        public Task Found_analyser_connects_and_answers_the_data_exchange_commands_one_at_a_time() =>
            WpfHost.Run(typeof(BluetoothTransport), nameof(BluetoothTransport.Found_analyser_connects_and_answers_the_data_exchange_commands_one_at_a_time));

        [Fact]
        public Task Busy_answer_is_resent_until_the_analyser_answers() =>
            WpfHost.Run(typeof(BluetoothTransport), nameof(BluetoothTransport.Busy_answer_is_resent_until_the_analyser_answers));

        [Fact]
        public Task Lost_connection_ends_in_the_command_error_callback() =>
            WpfHost.Run(typeof(BluetoothTransport), nameof(BluetoothTransport.Lost_connection_ends_in_the_command_error_callback));

        [Fact]
        public Task Unpaired_analyser_is_paired_and_connects() =>
            WpfHost.Run(typeof(BluetoothTransport), nameof(BluetoothTransport.Unpaired_analyser_is_paired_and_connects));

        [Fact]
        public Task Connected_analyser_stays_listed_when_a_new_search_finds_nothing() =>
            WpfHost.Run(typeof(BluetoothTransport), nameof(BluetoothTransport.Connected_analyser_stays_listed_when_a_new_search_finds_nothing));
    }

    /// <summary>
    /// The bodies of BluetoothTransportTests, run in the WPF host on its UI thread, where the program
    /// calls 001.
    /// </summary>
    internal sealed class BluetoothTransport : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Port 0 makes the system choose the listening port, which is then read from EndPoint.
        /// </summary>
        private readonly AnalyserStandIn _analyser = new AnalyserStandIn(IPAddress.Parse("127.0.0.1"), 0, "VX-0001");
        private readonly string _name;
        private BluetoothAddress _address;
        private BTDeviceCollection _collection;
        private IMRUDeviceModel _device;

        public BluetoothTransport()
        {
            // Putting the port in the name lets FindAndConnect pick this analyser out of the scan
            // results by name alone.
            _name = "Analyser " + _analyser.EndPoint.Port;
            // The returned address is kept so that Dispose, or a test that re-registers the
            // device, can remove exactly this entry.
            _address = DevicesInRange.Add(_name, _analyser.EndPoint);
        }

        /// <summary>
        /// The order is: the connection is released first, then the device leaves the range list,
        /// and only then does the analyser stop listening.
        /// </summary>
        public void Dispose()
        {
            _device?.Dispose();
            DevicesInRange.Remove(_address);
            _analyser.Dispose();
        }

        private async Task<IMRUDeviceModel> FindAndConnect()
        {
            // Continuations run asynchronously, so the awaiting code does not run inline inside
            // the CollectionChanged handler or the Connect callback.
            var found = new TaskCompletionSource<IMRUDeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The collection is kept in _collection because
            // Connected_analyser_stays_listed_when_a_new_search_finds_nothing scans with it a
            // second time.
            IMRUDeviceCollection collection = _collection = new BTDeviceCollection(null, false);
            collection.Devices.CollectionChanged += (sender, e) =>
            {
                // NewItems is null for a reset notification, hence the null check; other devices
                // found in the scan are ignored.
                var device = e.NewItems?.Cast<IMRUDeviceModel>().FirstOrDefault(d => d.Name == _name);
                if (device != null) found.TrySetResult(device);
            };
            collection.ScanDevices();
            _device = await found.Task.WaitAsync(Wait);

            var connected = new TaskCompletionSource<IMRUDeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The Task from Connect is discarded; the outcome arrives only through the two
            // callbacks.
            _ = _device.Connect(d => connected.TrySetResult(d), e => connected.TrySetException(e));
            return await connected.Task.WaitAsync(Wait);
        }

        /// <summary>
        /// Every handler is attached before SendCommandInvoke, so an answer or error that arrives
        /// at once is not lost; onAnswer lets each caller hook its command's own answer event to
        /// done.
        /// </summary>
        private static Task<T> Send<T>(DeviceConnector connector, T command, Action<T, Action> onAnswer) where T : DadexDataModel
        {
            var answered = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            onAnswer(command, () => answered.TrySetResult(command));
            command.ErrorOccurred += e => answered.TrySetException(e);
            command.SendCommand += connector.OnSendCommand;
            command.SendCommandInvoke();
            return answered.Task;
        }

        public async Task Found_analyser_connects_and_answers_the_data_exchange_commands_one_at_a_time()
        {
            var device = await FindAndConnect();
            Assert.True(device.IsConnected);
            Assert.Equal(DeviceState.Idle, device.DeviceState);
            var connector = new DeviceConnector(device, new UIDispatcher());

            var site = new SiteModel { SiteNo = "4711", SiteName = "Boiler house", Street = "Mill Lane", StreetNo = "4", PostalCode = "12345", City = "Oldtown" };
            // All three commands are sent before any await, so they are in flight together and the
            // connector has to handle them in turn.
            var transfer = Send(connector, new TransferSiteCommand(null) { Site = site }, (c, done) => c.SiteTransfered += _ => done());
            var sites = Send(connector, new GetCountOfSitesCommand(null), (c, done) => c.CountOfSitesChanged += _ => done());
            var name = Send(connector, new GetNameOfSiteCommand(0, null), (c, done) => c.NameOfSiteChanged += _ => done());
            Assert.True((await transfer.WaitAsync(Wait)).TransferedSuccessfully);
            Assert.Equal(1, (await sites.WaitAsync(Wait)).CountOfSites);
            // The site's name begins with its number and name, each followed by a newline.
            Assert.StartsWith("4711\nBoiler house\n", (await name.WaitAsync(Wait)).NameOfSite);

            var date = new DateTime(2024, 3, 1, 9, 30, 0);
            _analyser.AddMeasurement(date, new MeasureInfo32 { MeasureProgram = 1, FuelNumber = 3 }, _analyser.Sites[0].Ref, new byte[] { 1, 2, 3, 4 });
            var count = Send(connector, new GetCountOfMeasurementsCommand(null), (c, done) => c.CountOfMeasurementsChanged += _ => done());
            // This is assigned inside the MeasurementChanged handler, before done completes the
            // task.
            SavedMeasurement measurement = default;
            var data = Send(connector, new GetMeasurementCommand(0, null), (c, done) => c.MeasurementChanged += (m, d) => { measurement = m; done(); });
            Assert.Equal(1, (await count.WaitAsync(Wait)).CountOfMeasurements);
            await data.WaitAsync(Wait);
            Assert.Equal(date, measurement.Date);
            Assert.Equal(3, measurement.MCI.FuelNumber);
            Assert.Equal(_analyser.Sites[0].Ref, measurement.SiteRef);
            // The five requests are one per command sent: transfer, site count, site name,
            // measurement count and measurement, with no resends.
            Assert.Equal(5, _analyser.Requests);
        }

        public async Task Busy_answer_is_resent_until_the_analyser_answers()
        {
            var device = await FindAndConnect();
            var resends = 0;
            device.DeviceResend += () => resends++;
            var connector = new DeviceConnector(device, new UIDispatcher());

            _analyser.AddMeasurement(new DateTime(2024, 3, 1), default, 0, new byte[0]);
            // Two busy answers precede the real one, so there are 3 requests and 2 DeviceResend
            // events.
            _analyser.BusyFor(2);
            var count = await Send(connector, new GetCountOfMeasurementsCommand(null), (c, done) => c.CountOfMeasurementsChanged += _ => done()).WaitAsync(Wait);

            Assert.Equal(1, count.CountOfMeasurements);
            Assert.Equal(3, _analyser.Requests);
            Assert.Equal(2, resends);
        }

        public async Task Lost_connection_ends_in_the_command_error_callback()
        {
            var device = await FindAndConnect();
            var connector = new DeviceConnector(device, new UIDispatcher());
            // One answer first, so the analyser holds the connection that it then drops.
            await Send(connector, new GetCountOfSitesCommand(null), (c, done) => c.CountOfSitesChanged += _ => done()).WaitAsync(Wait);
            _analyser.DropConnections();

            // This waits longer than Wait, giving the error callback more time to arrive.
            var error = await Assert.ThrowsAsync<Exception>(() =>
                Send(connector, new GetCountOfSitesCommand(null), (c, done) => c.CountOfSitesChanged += _ => done()).WaitAsync(TimeSpan.FromSeconds(30)));
            // ThrowsAsync requires exactly Exception, not a derived type.
            Assert.Equal("NoAnswerFromDevice", error.Message);
        }

        public async Task Unpaired_analyser_is_paired_and_connects()
        {
            // The device is re-registered as unpaired, and _address is updated so that Dispose
            // removes the new entry.
            DevicesInRange.Remove(_address);
            _address = DevicesInRange.Add(_name, _analyser.EndPoint, paired: false);

            var device = await FindAndConnect();
            Assert.True(device.IsConnected);
            Assert.Equal(DeviceState.Idle, device.DeviceState);
        }

        public async Task Connected_analyser_stays_listed_when_a_new_search_finds_nothing()
        {
            var device = await FindAndConnect();
            // The first search has ended before the next one starts.
            var finder = (BTDeviceFinder)typeof(BTDeviceCollection).GetField("_deviceFinder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_collection);
            while (finder.IsRefreshing) await Task.Delay(20);
            // With the device gone from the range list, the next scan finds nothing.
            DevicesInRange.Remove(_address);

            _collection.ScanDevices();
            // Polls for up to 500 × 20 ms, about 10 s, until the scan ends.
            for (var i = 0; i < 500 && _collection.IsRefreshing; i++) await Task.Delay(20);

            Assert.False(_collection.IsRefreshing);
            // The connected device must stay in the list even though the scan did not find it.
            Assert.Contains(device, _collection.Devices);
            Assert.True(device.IsConnected);
        }

        /// <summary>
        /// What the program's MyDispatcherHelper does.
        /// </summary>
        private sealed class UIDispatcher : IDispatcher
        {
            /// <summary>
            /// Hands the action to MVVM Light's DispatcherHelper, which queues it for the UI
            /// thread.
            /// </summary>
            public void CheckBeginInvokeOnUI(Action action) => DispatcherHelper.CheckBeginInvokeOnUI(action);
        }
    }
}
