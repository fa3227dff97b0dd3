using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Analyser;
using BTCommandCommunication;
using CommandCommunication.Interface;
using ClientModels.Models;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.Common;
using VelvaNix.ViewModel.Cymemex.Dadex;
using Xunit;
using WinForms = System.Windows.Forms;

namespace VelvaNix.Tests.App.ViewModels
{
    /// <summary>
    /// The jobs with an analyser (live measurement, download, delete, sites to the
    /// analyser) through the view models the pages bind (ViewModelLocator's DeviceList,
    /// LiveMeasurement, DataExchange, DeleteOnDevice, SiteToInstrumentList), with the analyser
    /// stand-in in Bluetooth range. The "Data storage" page is offered only with a licence or a
    /// running trial (LicenseLimitationModel.IsDatastorageActive); the tests begin behind that
    /// check, on its page.
    /// </summary>
    public class AnalyserJobTests
    {
        [Fact]
        public Task Live_measurement_is_recorded_and_read_back() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Live_measurement_is_recorded_and_read_back));

        [Fact]
        public Task Measurement_is_downloaded_from_the_analyser_into_the_database() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Measurement_is_downloaded_from_the_analyser_into_the_database));

        [Fact]
        public Task Course_is_downloaded_as_steps_each_dated_by_its_step() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Course_is_downloaded_as_steps_each_dated_by_its_step));

        [Fact]
        public Task Selected_site_is_sent_to_the_analyser() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Selected_site_is_sent_to_the_analyser));

        [Fact]
        public Task Measurements_on_the_analyser_are_deleted() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Measurements_on_the_analyser_are_deleted));

        [Fact]
        public Task Live_table_is_emptied_when_the_analyser_disconnects() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Live_table_is_emptied_when_the_analyser_disconnects));

        [Fact]
        public Task Cymemex_single_start_lists_the_required_measurements_the_analyser_has() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Cymemex_single_start_lists_the_required_measurements_the_analyser_has));

        [Fact]
        public Task Timed_measurement_started_again_is_not_ended_by_the_earlier_countdown() =>
            WpfHost.Run(typeof(AnalyserJobs), nameof(AnalyserJobs.Timed_measurement_started_again_is_not_ended_by_the_earlier_countdown));
    }

    internal sealed class AnalyserJobs : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
        private readonly AnalyserStandIn _analyser = new AnalyserStandIn(IPAddress.Loopback, 0, StoredMeasurement.Serial);
        private readonly string _name;
        private readonly BluetoothAddress _address;
        private readonly ViewModelLocator _locator;
        private readonly BTDeviceCollection _bluetooth = new BTDeviceCollection(null, false);
        private LiveMeasurementContainer _container;

        public AnalyserJobs()
        {
            // App sets the chosen or the system's language at start.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-GB");
            _name = "Analyser " + _analyser.EndPoint.Port;
            _address = DevicesInRange.Add(_name, _analyser.EndPoint);
            _ = AppDatabase.Repo;
            _locator = new ViewModelLocator();
        }

        public void Dispose()
        {
            _container?.Device.Disconnect();
            _bluetooth.Dispose();
            DevicesInRange.Remove(_address);
            _analyser.Dispose();
            CultureInfo.CurrentCulture = _culture;
        }

        private static async Task Until(Func<bool> done)
        {
            var end = DateTime.Now + Wait;
            while (!done())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// What the device list (DeviceListViewModel) does when the analyser is clicked: it
        /// wraps the found device in a LiveMeasurementContainer, connects it and sends it to the
        /// pages' view models. The device list itself cannot be made here: its USB search
        /// (005 HIDDeviceFinder) watches WMI (System.Management), which only Windows has.
        /// </summary>
        private async Task Connect()
        {
            var found = new TaskCompletionSource<IMRUDeviceModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            _bluetooth.Devices.CollectionChanged += (sender, e) =>
            {
                var device = e.NewItems?.Cast<IMRUDeviceModel>().FirstOrDefault(d => d.Name == _name);
                if (device != null) found.TrySetResult(device);
            };
            _bluetooth.ScanDevices();
            var container = new LiveMeasurementContainer(AppDatabase.Repo, await found.Task.WaitAsync(Wait));
            var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _ = container.Connect(c => connected.TrySetResult(), e => connected.TrySetException(e));
            await connected.Task.WaitAsync(Wait);
            _container = container;
            Messenger.Default.Send(container);
            Messenger.Default.Send(container.Device);
            Assert.Same(container, _locator.DataExchange.Container);
        }

        public async Task Live_measurement_is_recorded_and_read_back()
        {
            foreach (var (id, value) in StoredMeasurement.Values) _analyser.SetLiveValue(id, value);
            // The program's App: the confirmation after the stop closes through its Dispatcher.
            _ = Application.Current ?? new Application();
            // The live page's view model, which the device list sends the connected analyser to.
            var live = _locator.LiveMeasurement;
            await Connect();
            await Until(() => !_container.IsBusy && live.StartStoppCommand.CanExecute(null));

            // Start: recording begins when the analyser reports the program running; the recorded
            // values are type 3 blobs of the measurement.
            live.StartStoppCommand.Execute(null);
            await Until(() => _container.MeasureStatus == Status.Starting && AppDatabase.Repo.GetBlobsWithTypIDAndRefID(3, _container.MeasurementDate.BlobModel.ID, true).Any());
            live.StartStoppCommand.Execute(null);
            // Stopping: the analyser reports its program ended.
            await Until(() => _container.MeasureStatus == Status.Stopping);

            var measurement = await StoredMeasurement.Load(_container.MeasurementDate.BlobModel.ID);
            Assert.Equal("Flue gas", measurement.MeasureControl.MeasureProgramName);
            Assert.Equal(new[] { 3.5, 42 }, measurement.AllValues.Select(v => v.GetValueList.Last().Value));
        }

        public async Task Measurement_is_downloaded_from_the_analyser_into_the_database()
        {
            await Connect();
            // A site the program sent to the analyser earlier, and a measurement made there for it.
            var site = new SiteModel(AppDatabase.Repo) { SiteNo = "S" + Guid.NewGuid().ToString("N")[..8], SiteName = "Plant room" };
            site.SaveToRepo();
            var transfer = new TransferSiteCommand(AppDatabase.Repo) { Site = site };
            var transferred = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            transfer.SiteTransfered += _ => transferred.TrySetResult();
            transfer.SendCommand += _container.Connector.OnSendCommand;
            transfer.SendCommandInvoke();
            await transferred.Task.WaitAsync(Wait);
            var date = new DateTime(2023, 5, 17, 8, 0, 0).AddSeconds(Random.Shared.Next(86400));
            _analyser.AddMeasurement(date, StoredMeasurement.Info, _analyser.Sites[0].Ref, StoredMeasurement.Data());
            var exchange = _locator.DataExchange;

            exchange.CountOfSitesCommand.Execute(null);
            await Until(() => !exchange.IsReceiving && exchange.Items.Count == 1 && exchange.Items[0].Items.Count == 1);
            // Read in ticked; "Deselect all" unticks it, "Select all" ticks it again.
            exchange.DeselectAllCommand.Execute(null);
            Assert.False(exchange.Items[0].Items[0].IsSelected);
            exchange.SelectAllCommand.Execute(null);
            exchange.ImportSelectedCommand.Execute(null);
            await Until(() => exchange.Items.Count == 0);

            var stored = AppDatabase.Repo.GetBlobsWithTypID(1).Single(b => new DadexDate(AppDatabase.Repo) { BlobModel = b }.Date == date);
            var measurement = await StoredMeasurement.Load(stored.ID);
            Assert.Equal("Flue gas", measurement.MeasureControl.MeasureProgramName);
            Assert.Equal(new[] { 3.5, 42 }, measurement.AllValues.Select(v => v.GetValueList.Last().Value));
            // Saved with the site of the analyser's site number.
            Assert.Equal(stored.ID, AppDatabase.Repo.GetTableRefWithTypIDAndRef1(TableReferenceModel.TYPE_SITEMEAS, site.ID, false).Single().RefId2);
            site.DeleteFromRepo();
        }

        public void Course_is_downloaded_as_steps_each_dated_by_its_step()
        {
            // A course over 6 s (ID 346 in seconds) with three O2 readings and one CO reading, as
            // the download groups it (DataExchangeSite.CheckContinuousMeasure).
            var o2 = StoredMeasurement.Id(20, 10, 1);
            var data = StoredMeasurement.Data(new (uint, float)[] { (StoredMeasurement.Id(346, 50, 0), 6), (o2, 3.5f), (o2, 3.6f), (o2, 3.7f), (StoredMeasurement.Id(24, 11, 0), 42) });
            var course = new DataExchangeContinuousMeasure(StoredMeasurement.Downloaded(new DateTime(2023, 5, 17, 8, 0, 0), StoredMeasurement.Info, data));
            Assert.True(course.IsContinuous);

            // Step i is dated 2 (i + 1) s into the course; the one CO reading is in every step.
            var steps = course.Items.Cast<DataExchangeMeasurement>().ToList();
            Assert.Equal(new[] { 3.5, 3.6, 3.7 }, steps.Select(step => Math.Round(step.MeasureValues.Collection.Single(v => v.ValueID == 20).ValueList.Single().Value, 6)));
            Assert.Equal(new[] { 2.0, 4, 6 }, steps.Select(step => (step.MeasureValues.Collection.Single(v => v.ValueID == 24).ValueList.Single().Date - new DateTime(1970, 1, 1)).TotalSeconds));
        }

        public async Task Selected_site_is_sent_to_the_analyser()
        {
            var site = new SiteModel(AppDatabase.Repo) { SiteNo = "S" + Guid.NewGuid().ToString("N")[..8], SiteName = "Boiler house" };
            site.SaveToRepo();
            try
            {
                // Ticked in the page's site list (saved at once).
                site.Selected = true;
                await Connect();
                var sites = _locator.SiteToInstrumentList;
                Assert.Contains(sites.Sites, s => s.ID == site.ID);

                // "Delete the sites on the analyser first?" No.
                WinForms.MessageBox.Answers.Enqueue(WinForms.DialogResult.No);
                sites.SendToInstrumentCommand.Execute(null);
                await Until(() => !sites.IsSending);

                Assert.Equal(new[] { (site.SiteNo, "Boiler house") }, _analyser.Sites.Select(s => (s.SiteNo, s.Name)));
                Assert.False(AppDatabase.Repo.GetObjectWithID<SiteModel>(site.ID).Selected);
            }
            finally
            {
                site.DeleteFromRepo();
            }
        }

        public async Task Measurements_on_the_analyser_are_deleted()
        {
            await Connect();
            _analyser.AddMeasurement(new DateTime(2024, 3, 1), StoredMeasurement.Info, 0, StoredMeasurement.Data());
            // The download ends by offering to delete on the analyser: MainWindow opens the delete
            // window on this message, which the delete view model takes the analyser from.
            Messenger.Default.Send(new StartDeleteOnDeviceMessage { Container = _container });

            _locator.DeleteOnDevice.DeleteMeasurementsCommand.Execute(null);
            await Until(() => _analyser.CountOfMeasurements == 0);
        }

        public async Task Live_table_is_emptied_when_the_analyser_disconnects()
        {
            _ = _locator.LiveMeasurement;
            var table = _locator.LiveTable;
            await Connect();
            await Until(() => table.SelectedValues != null);

            _container.Device.Disconnect();
            await Until(() => table.SelectedValues == null);
        }

        public async Task Cymemex_single_start_lists_the_required_measurements_the_analyser_has()
        {
            // The side panel of a Cymemex single start, given the connected analyser.
            var extras = new CymemexExtrasLiveViewModel();
            var input = Path.Combine(Path.GetTempPath(), "VelvaNix.Cymemex." + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                await Connect();
                File.WriteAllText(input, "<?xml version=\"1.0\" encoding=\"utf-8\"?><SingleStart xmlns=\"urn:CYMEMEX-schema\" TransmissionId=\"T-4712\">"
                    + "<Version>3.00</Version><RequiredMeasurements>REQ_MEAS_BIMSCHV REQ_MEAS_DUST</RequiredMeasurements></SingleStart>");
                CymemexEncoding.Decode(input, CymemexState.SingleStart);
                // What the analyser's program names arriving do (MeasureProgramStrings.ControlsChanged).
                typeof(CymemexExtrasLiveViewModel).GetMethod("OnControlsChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(extras, new object[] { null });

                // Dust has no measure program (CymemexMeasuretypes.xml): only the flue gas measurement is to do.
                await Until(() => extras.RequiredMeasurements != null);
                Assert.Equal(1, Assert.IsType<CymemexTodoControl>(Assert.Single(extras.RequiredMeasurements)).Number);
            }
            finally
            {
                extras.Cleanup();
                CymemexEncoding.Reset();
                File.Delete(input);
            }
        }

        public async Task Timed_measurement_started_again_is_not_ended_by_the_earlier_countdown()
        {
            // The countdown light of a timed live measurement (LiveMeasurementContainer starts one
            // per start; its end stops the measurement).
            var counter = new CounterViewModel();
            var endedEarlier = false;
            try
            {
                Messenger.Default.Send(new CounterTimeMessage(TimeSpan.FromMilliseconds(200), _ => endedEarlier = true));
                Messenger.Default.Send(new CounterTimeMessage(TimeSpan.FromMinutes(2)));
                await Task.Delay(600);

                Assert.False(endedEarlier);
                Assert.False(counter.IsGreenVisible);
            }
            finally
            {
                Messenger.Default.Send(new CounterTimeMessage(null));
                counter.Cleanup();
            }
        }
    }
}
