/*
 * Runs three Cymemex single-start checks, each handed by an xUnit fact to WpfHost.Run with a
 * SingleStart method name. Each SingleStart instance works in its own temporary folder and, on
 * Dispose, clears the arguments and decoded request held by CymemexHelper and CymemexEncoding
 * before deleting that folder. Within a test the order is fixed: HasCymemexArguments parses "-o in
 * out" and sets InputFile and Type, Decode reads them, and the result is built and written only
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using BTCommandCommunication.Classic;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
using VelvaNix.Helper;
using VelvaNix.Model;
using VelvaNix.ViewModel;
using Xunit;

namespace VelvaNix.Tests.App.Cymemex
{
    /// <summary>
    /// The Cymemex single start ("-o in.xml out.xml"): the request file is decoded
    /// (CymemexEncoding), a stored measurement becomes the result (CymemexItemsCreator, as
    /// CymemexExtrasLiveViewModel does once its measurements are loaded) and CymemexHelper writes it.
    /// </summary>
    public class CymemexTests
    {
        [Fact]
        public Task Single_start_writes_the_stored_measurement_as_result() =>
            WpfHost.Run(typeof(SingleStart), nameof(SingleStart.Single_start_writes_the_stored_measurement_as_result));

        [Fact]
        public Task Missing_input_file_is_reported() =>
            WpfHost.Run(typeof(SingleStart), nameof(SingleStart.Missing_input_file_is_reported));

        [Fact]
        public Task Request_without_declared_encoding_is_decoded() =>
            WpfHost.Run(typeof(SingleStart), nameof(SingleStart.Request_without_declared_encoding_is_decoded));
    }

    internal sealed class SingleStart : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh folder, so input and output paths never collide between
        /// tests; Dispose removes it with everything in it.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("VelvaNix.Cymemex.").FullName;

        public SingleStart()
        {
            _ = AppDatabase.Repo;
            // The locator's start reads the Cymemex state once: let it start as a normal program start.
            _ = new ViewModelLocator();
        }

        public void Dispose()
        {
            // Null arguments and Reset clear the state this test left in the shared helper and
            // encoding, so the next test starts without a parsed request.
            CymemexHelper.Instance.HasCymemexArguments(null);
            CymemexEncoding.Reset();
            Directory.Delete(_folder, true);
        }

        public async Task Single_start_writes_the_stored_measurement_as_result()
        {
            var input = Path.Combine(_folder, "in.xml");
            var output = Path.Combine(_folder, "out.xml");
            File.WriteAllText(input, "<?xml version=\"1.0\" encoding=\"utf-8\"?><SingleStart xmlns=\"urn:CYMEMEX-schema\" TransmissionId=\"T-4711\">"
                + "<Version>3.00</Version><RequiredMeasurements>REQ_MEAS_BIMSCHV</RequiredMeasurements></SingleStart>");
            // True means the "-o" switch with an input and an output path was accepted and
            // InputFile and Type are now set for Decode.
            Assert.True(CymemexHelper.Instance.HasCymemexArguments(new[] { "-o", input, output }));
            // Decode takes its file and type from what the previous call stored, so it must come
            // after HasCymemexArguments.
            CymemexEncoding.Decode(CymemexHelper.InputFile, CymemexHelper.Type);
            Assert.Equal(RequiredMeasurementsType.REQ_MEAS_BIMSCHV, CymemexEncoding.SingleStart.RequiredMeasurements);

            // Flue gas measurement (program 1, natural gas, O2ref 3): value 20 = 3.5, value 24 = 42.
            var date = new DateTime(2024, 3, 4, 10, 11, 12);
            // Save stores a measurement with no site on the given date and returns the ID that
            // Load reads back.
            var saved = await StoredMeasurement.Load(StoredMeasurement.Save(null, date));
            var measurement = new DataExchangeMeasurement
            {
                DeviceInfo = saved.DeviceInfo,
                MeasurementDate = saved.MeasurementDate,
                MessInfo = saved.MeasureControl,
                Date = saved.MeasurementDate.Date.Value,
                MeasureValues = saved.MeasureValues
            };
            // The creator's live container: the analyser in range (not connected).
            var address = DevicesInRange.Add("Cymemex analyser", new IPEndPoint(IPAddress.Loopback, 1));
            try
            {
                var device = new BTDeviceModel(new BluetoothClient().DiscoverDevices().Single(d => d.DeviceAddress.Equals(address)));
                var creator = new CymemexItemsCreator(new LiveMeasurementContainer(AppDatabase.Repo, device));
                Assert.True(creator.MakeSingleResultWith(new[] { measurement }));
                // internal: the view model writes the result with it.
                Assert.True((bool)typeof(CymemexHelper).GetMethod("Write", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(CymemexHelper.Instance, new object[] { creator.Xml }));
            }
            finally
            {
                // Removed in finally so the registered analyser doesn't stay in range for later
                // tests, even when an assertion fails.
                DevicesInRange.Remove(address);
            }

            SingleResultType result;
            using (var reader = File.OpenText(output))
                result = (SingleResultType)new XmlSerializer(typeof(SingleResultType)).Deserialize(reader);
            // The answer carries the TransmissionId of the request, here T-4711.
            Assert.Equal("T-4711", result.TransmissionId);
            Assert.Equal(VersionType.Item4, result.Version);
            Assert.Equal(TransmissionStateType.COMPLETE, result.TransmissionState);
            Assert.Equal(StoredMeasurement.Serial, result.Instrument.SerialNumber);
            Assert.Equal(FuelIdType.FUEL_NAT_GAS, result.Fireplace.Fuel.FuelId);
            var values = Assert.IsType<OilGasMeasType>(Assert.Single(result.Fireplace.Items));
            // The element order fixes the indexes read below: 0 date, 1 time, 2 O2ref 3, and then
            // the two measured values at 3 and 4, 3.5 and 42.
            Assert.Equal(new[] { ItemsChoiceType.Date, ItemsChoiceType.Time, ItemsChoiceType.O2Ref, ItemsChoiceType.FlueTemperatureNet, ItemsChoiceType.COSmvf },
                values.ItemsElementName);
            Assert.Equal(date.Date, values.Items[0]);
            Assert.Equal(date.TimeOfDay, ((DateTime)values.Items[1]).TimeOfDay);
            Assert.Equal(3f, values.Items[2]);
            Assert.Equal(new[] { 3.5f, 42f }, values.Items.Skip(3).Cast<MeasValueType>().Select(v => v.Value));
        }

        public void Missing_input_file_is_reported()
        {
            var input = Path.Combine(_folder, "missing.xml");
            // Only an input path is given, with no output path; the missing file shows one message
            // and sets Error, and the output falls back to Result.xml in the input's folder.
            CymemexHelper.Instance.HasCymemexArguments(new[] { "-o", input });

            Assert.Equal("File does not exist!", Assert.Single(MessageBox.Shown).Text);
            Assert.True(CymemexHelper.Error);
            // Nothing is decoded; the answer would carry no transmission of the request.
            CymemexEncoding.Decode(CymemexHelper.InputFile, CymemexHelper.Type);
            Assert.Null(CymemexEncoding.SingleStart);
            Assert.Equal("---", CymemexEncoding.TransmissionId);
            Assert.Equal(Path.Combine(_folder, "Result.xml"), CymemexHelper.OutputFile);
        }

        public void Request_without_declared_encoding_is_decoded()
        {
            // An XML declaration without encoding: the file is read as UTF-8.
            var input = Path.Combine(_folder, "in.xml");
            // The declaration has no encoding attribute, unlike the request in the first test.
            File.WriteAllText(input, "<?xml version=\"1.0\"?><SingleStart xmlns=\"urn:CYMEMEX-schema\" TransmissionId=\"T-4712\">"
                + "<Version>3.00</Version><RequiredMeasurements>REQ_MEAS_BIMSCHV</RequiredMeasurements></SingleStart>");
            Assert.True(CymemexHelper.Instance.HasCymemexArguments(new[] { "-o", input, Path.Combine(_folder, "out.xml") }));
            CymemexEncoding.Decode(CymemexHelper.InputFile, CymemexHelper.Type);
            // No message box at all means the request was decoded without a complaint about its
            // encoding.
            Assert.Empty(MessageBox.Shown);
            Assert.Equal("T-4712", CymemexEncoding.TransmissionId);
        }
    }
}
