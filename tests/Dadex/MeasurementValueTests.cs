/*
 * Tests how measured values are built, named, formatted, converted and averaged. The constructor
 * seeds the shared settings singleton with default settings. The tests change its average points,
 * temperature unit and draft unit, and Dispose puts those back. Values come either from the live
 * read chain or straight from a device's XML resources through Model. In the chain, the ID list,
 * directory writer and value collection are wired by events, so each command can be caught and
 * answered by hand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ClientModels.Models;
using DadexModels.Model;
using DadexModels.Model.Commands;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using SELROVIA.Tools.Helpers;
using Xunit;
using static VelvaNix.Tests.Dadex.DataExchangeCommandTests;

namespace VelvaNix.Tests.Dadex
{
    /// <summary>
    /// Measured values as the live read builds them, named and unit-formatted from the embedded XML
    /// resources, with the unit and averaging choices of the settings.
    /// </summary>
    public class MeasurementValueTests : IDisposable
    {
        private readonly SettingsModel _settings;

        public MeasurementValueTests()
        {
            // The invariant culture gives the dot decimal separator that the expected strings such
            // as "3.0" and "0.12" rely on.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // SettingsModel.GetInstance loads the stored settings row through the program's
            // repository on its first call; here it gets the settings a fresh installation has
            // (nothing stored, no repository: SaveToRepo then writes nothing).
            var instance = typeof(SettingsModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            // The field is set only while it is still null, so a settings instance already made by
            // an earlier test is kept and shared.
            lock (instance)
            {
                if (instance.GetValue(null) == null)
                    instance.SetValue(null, new SettingsModel());
            }
            _settings = SettingsModel.GetInstance(null);
        }

        public void Dispose()
        {
            // Because the settings instance is shared, a changed setting would carry into later
            // tests. So these are set back to 1 average point, degrees Celsius and hPa.
            _settings.AvgPoints = 1;
            _settings.Temperature = EUnitConvertTemperature.DegreeCelcius;
            _settings.Draft = EUnitConvertDraft.hPa;
        }

        /// <summary>A MeasurementID32 word: measurement, unit, decimal places.</summary>
        private static uint Id(uint measurement, uint unit, uint decimals) => measurement | unit << 16 | decimals << 24;

        /// <summary>
        /// Builds a zero-filled blob of DeviceInfo32 size. The serial is written as ASCII from byte
        /// 0, and the country code as a 4-byte int, in the machine's byte order, at byte 28.
        /// </summary>
        private static List<byte> DeviceInfo(string serial, CountryCodeType country)
        {
            var bytes = new byte[DeviceInfo32.Size];
            Encoding.ASCII.GetBytes(serial).CopyTo(bytes, 0);
            BitConverter.GetBytes((int)country).CopyTo(bytes, 28);
            return bytes.ToList();
        }

        /// <summary>
        /// Resources are chosen by serial and the en_GB country. The unit passed in is the one from
        /// bits 16 to 23 of the word, so Id(26, 1, 1) = 26 + 65536 + 16777216 gives unit 1.
        /// </summary>
        private static MeasurementValueModel Model(string device, uint data)
        {
            var res = XmlRessourceFactory.Instance.GetResourceModelForDevice(device, $"{CountryCodeType.en_GB}");
            var id = new MeasurementID32 { Data = data };
            return AllMeasureValues.GetValueModel(null, id, res.UnitLoader, res.MeasureLoader, (int)id.UnitID);
        }

        [Fact]
        public void LiveValuesAreNamedAndFormattedFromTheDeviceCountrysResources()
        {
            var device = new DeviceInfoModel(Address.DeviceInfo1, null);
            device.OnBlobSuccess(DeviceInfo("LIVE-0001", CountryCodeType.en_GB));
            var ids = new MeasurementIDsModel(null);
            var directory = new DirectoryWriter(null);
            var values = new AllMeasureValues(null, device);
            // The new ID list goes to the directory writer, and the IDs it has written go to the
            // value collection. The writer's command is not sent anywhere; it is kept in write so
            // the test can check and answer it.
            ids.MeasurementIDsChanged += directory.OnMeasurementIDsChanged;
            directory.WrittenIDsChanged += values.OnWrittenIDsChanged;
            var write = default(CommandCommunication.Interface.ICommandWithActions);
            directory.SendCommand += c => write = c;

            // O2 in %, flue gas temperature in °C, CO referred to the O2 reference in ppm.
            ids.OnBlobSuccess(Words(Id(20, 10, 1), Id(26, 1, 1), Id(32, 11, 0)));
            // After two leading words, the write carries only the measurement numbers 20, 26 and
            // 32. The unit and decimal bits of the words are not part of it.
            Assert.Equal(Words(0x0BB8, 6, 20, 26, 32), write.Payload);
            // Only after the write is answered does the value collection send its read, which Sent
            // catches.
            write.OnSuccess(Words(3));

            var read = Sent(values);
            Assert.Equal(Words(0x0BB8, 6), read.Payload);
            // The three floats answer the IDs in order, 4 bytes each, 12 bytes in all.
            read.OnSuccess(new[] { 20.9f, 180.5f, 12f }.SelectMany(BitConverter.GetBytes).ToList());
            // O2Ref 3 is what gives the CO name its "/3%O2" part.
            values.OnMeasureInfoChanged(new MeasureInfo32 { MeasureProgram = 1, O2Ref = 3 });

            Assert.Equal(new[] { "O2 20.9 %", "Flue gas temperature 180.5 °C", "CO/3%O2 12 ppm" },
                values.Collection.Select(v => $"{v.Name} {v.FormatedValue} {v.Unit}"));
        }

        [Fact]
        public async Task TheAverageRunsOverTheLastAvgPointsAndMinMaxOverEveryValue()
        {
            // With 3 points, the shown average "3.0" is the mean of the last three values (2 + 3 +
            // 4) / 3. AvgValue 2.5 equals the mean of all four values.
            _settings.AvgPoints = 3;
            var o2 = Model("AVG-0001", Id(20, 10, 1));
            int done = 0;
            // Counts IsMinMaxAvailable changes, which mark each finished minimum and maximum
            // update.
            o2.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(o2.IsMinMaxAvailable)) Interlocked.Increment(ref done); };
            foreach (var value in new[] { 1.0, 2, 3, 4 })
            {
                // Each value waits up to 200 × 10 ms, about 2 s, for its own count to rise before
                // the next value is given.
                int before = Volatile.Read(ref done);
                o2.UpdateValue(value, DateTime.Now);
                // Minimum and maximum are updated on a worker task; each value waits for its own.
                for (int i = 0; i < 200 && Volatile.Read(ref done) == before; i++)
                    await Task.Delay(10);
            }

            Assert.Equal("3.0", o2.FormatedValueAvg);
            Assert.Equal(2.5, o2.AvgValue);
            Assert.Equal(("1.0", "4.0"), (o2.FormatedMinValue, o2.FormatedMaxValue));
            Assert.True(o2.IsMinMaxAvailable);
        }

        [Fact]
        public void ConvertibleUnitsFollowTheSettingsUnlessTheDeviceFixesTheUnit()
        {
            // Expected results: 20 °C becomes 68.0 °F, and 0.12 hPa becomes 12.0 Pa.
            _settings.Temperature = EUnitConvertTemperature.Fahrenheit;
            _settings.Draft = EUnitConvertDraft.Pa;
            var flueGas = Model("UNIT-0001", Id(26, 1, 1));
            var draft = Model("UNIT-0001", Id(30, 2, 2));
            // With bit 28 set in the ID word, the value keeps its sent unit: 0.12 hPa and 1.5 mbar
            // are not turned into Pa.
            var fixedDraft = Model("UNIT-0001", Id(30, 2, 2) | 1u << 28);
            var fixedMbarDraft = Model("UNIT-0001", Id(30, 3, 2) | 1u << 28);
            // A leak rate sent without decimal places is shown with two.
            var leakRate = Model("UNIT-0001", Id(358, 12, 0));
            var models = new[] { flueGas, draft, fixedDraft, fixedMbarDraft, leakRate };
            foreach (var (model, value) in models.Zip(new[] { 20, 0.12, 0.12, 1.5, 0.25 }))
                model.UpdateValue(value, DateTime.Now);

            Assert.Equal(new[] { "68.0 °F", "12.0 Pa", "0.12 hPa", "1.50 mbar", "0.25 l/h" }, models.Select(m => $"{m.FormatedValue} {m.Unit}"));
        }

        [Fact]
        public void AfterAUnitChangeTheAveragesAreShownInTheNewUnit()
        {
            // With 2 points, the draft values 12, 16 and 20 Pa give the averages 12, 14 and 18.
            _settings.AvgPoints = 2;
            _settings.Draft = EUnitConvertDraft.Pa;
            var res = XmlRessourceFactory.Instance.GetResourceModelForDevice("UNIT-0002", $"{CountryCodeType.en_GB}");
            var draft = Model("UNIT-0002", Id(30, 2, 2));
            foreach (var value in new[] { 0.12, 0.16, 0.2 })
                draft.UpdateValue(value, DateTime.Now);
            Assert.Equal(new[] { 12, 14, 18.0 }, draft.GetAverageList.Select(average => Math.Round(average.Value, 6)));

            // Each average keeps its own value in the new unit.
            _settings.Draft = EUnitConvertDraft.mmHg;
            // UpdateUnit converts each stored average from its hPa value: 0.12, 0.14 and 0.18 hPa,
            // each multiplied by 0.7501 to give mmHg.
            draft.UpdateUnit(res.UnitLoader, _settings);
            Assert.Equal(new[] { 0.12, 0.14, 0.18 }.Select(average => Math.Round(average * 0.7501, 6)), draft.GetAverageList.Select(average => Math.Round(average.Value, 6)));
        }

        [Fact]
        public void AnyCountryFindsTheEnglishProgramFuelAndMediumNames()
        {
            var device = new DeviceInfoModel(Address.DeviceInfo1, null);
            // The device reports Austria, yet the names below are the English ones.
            device.OnBlobSuccess(DeviceInfo("RES-0001", CountryCodeType.de_AT));
            Assert.Equal(("RES-0001", CountryCodeType.de_AT), (device.DeviceInfo.MIN.Serial, device.DeviceInfo.Country));
            var res = XmlRessourceFactory.Instance.GetResourceModelForDevice(device.DeviceInfo.MIN.Serial, $"{device.DeviceInfo.Country}");

            var info = new MessInfoModel(null);
            info.UpdateWith(new MeasureInfo32 { MeasureProgram = 1, FuelNumber = 1 }, res.ControlLoader, res.FuelOrMediumLoader(1));
            Assert.Equal(("Flue gas, Light oil", "MeasCombustion"), (info.ProgramAndFuelName, info.ControlsID));
            Assert.True(info.Fuel.IsOil());
            // Program 7 with medium 100 is read through FuelOrMediumLoader(100), the same lookup
            // that fuel 1 uses above.
            info.UpdateWith(new MeasureInfo32 { MeasureProgram = 7, FuelNumber = 100 }, res.ControlLoader, res.FuelOrMediumLoader(100));
            Assert.Equal("Zeroing, Air", info.ProgramAndFuelName);

            // The Cymemex ring requirement maps to program number 2.
            Assert.Equal(2, res.CymemexToSELROVIAControls.XMLFields.CymemexToSELROVIAControl
                .Single(c => c.CymemexName == nameof(RequiredMeasurementsType.REQ_MEAS_RING)).SELROVIANumber);
        }
    }
}
