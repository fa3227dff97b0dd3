using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ClientModels.Models;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using SELROVIA.Tools.Helpers;
using VelvaNix.Model;

namespace VelvaNix.Tests.App
{
    /// <summary>
    /// A flue gas measurement (program 1, natural gas) of analyser VX-0001 stored as the download
    /// from the analyser stores it (DataExchangeMeasurement.SaveToDB(site)), and read back as the
    /// program's lists and reports read it (SavedMeasurementContainer). Runs in the WPF host.
    /// </summary>
    internal static class StoredMeasurement
    {
        public const string Serial = "VX-0001";

        /// <summary>O2 3.5 % and CO 42 ppm: MeasurementID32 (measurement, unit, decimals) and value.</summary>
        public static readonly (uint Id, float Value)[] Values = { (Id(20, 10, 1), 3.5f), (Id(24, 11, 0), 42f) };

        public static uint Id(uint measurement, uint unit, uint decimals) => measurement | unit << 16 | decimals << 24;

        /// <summary>DeviceInfo32 as the analyser stand-in answers it: serial, unit type 1, software 100, data storage.</summary>
        public static DeviceInfoModel Device()
        {
            var bytes = new byte[DeviceInfo32.Size];
            System.Text.Encoding.ASCII.GetBytes(Serial).CopyTo(bytes, 0);
            BitConverter.GetBytes(1u).CopyTo(bytes, 20);
            BitConverter.GetBytes(100u).CopyTo(bytes, 24);
            BitConverter.GetBytes(2u).CopyTo(bytes, 32);
            var device = new DeviceInfoModel(Address.DeviceInfo1, AppDatabase.Repo);
            device.OnBlobSuccess(bytes.ToList());
            return device;
        }

        /// <summary>The measurement's data as the analyser sends it: count, IDs, values.</summary>
        public static byte[] Data() => Data(Values);

        public static byte[] Data((uint Id, float Value)[] values) =>
            BitConverter.GetBytes((uint)values.Length)
                .Concat(values.SelectMany(v => BitConverter.GetBytes(v.Id)))
                .Concat(values.SelectMany(v => BitConverter.GetBytes(v.Value))).ToArray();

        public static MeasureInfo32 Info => new MeasureInfo32 { MeasureProgram = 1, FuelNumber = 2, O2Ref = 3 };

        /// <summary>The measurement as the download reads it from the analyser, with its data.</summary>
        public static DataExchangeMeasurement Downloaded(DateTime date, MeasureInfo32 info, byte[] data)
        {
            var device = Device();
            var resources = XmlRessourceFactory.Instance.GetResourceModelForDevice(Serial, $"{device.DeviceInfo.Country}");
            var saved = BitConverter.GetBytes(Calendar.DateTimeToUInt32(date, Calendar.DateType.D1970))
                .Concat((byte[])info).Concat(BitConverter.GetBytes(0u)).ToArray();
            var measurement = new DataExchangeMeasurement((SavedMeasurement)saved, device, resources.ControlLoader);
            // internal: the download calls it with the data the analyser sent.
            typeof(DataExchangeMeasurement).GetMethod("AddMeasureData", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(measurement, new object[] { data.ToList() });
            return measurement;
        }

        /// <summary>Stores the measurement (of program Info unless given) for the site; returns the ID of its date blob.</summary>
        public static int Save(SiteModel site, DateTime date, MeasureInfo32? info = null)
        {
            var measurement = Downloaded(date, info ?? Info, Data());
            if (!measurement.SaveToDB(site)) throw new InvalidOperationException("measurement not stored");
            return measurement.MeasurementDate.BlobModel.ID;
        }

        /// <summary>The stored measurement loaded with its values and its display logic selected.</summary>
        public static async Task<SavedMeasurementContainer> Load(int dateBlobId)
        {
            var loaded = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var blob = AppDatabase.Repo.GetObjectWithID<DBBlobModel>(dateBlobId);
            var container = new SavedMeasurementContainer(new DadexDate(AppDatabase.Repo) { BlobModel = blob }, c => loaded.TrySetResult(c));
            await loaded.Task.WaitAsync(TimeSpan.FromSeconds(30));
            await container.MakeSelection();
            return container;
        }
    }
}
