/*
 * Turns a measurement's raw storage bytes into value models: a 32-bit count, then that many 32-bit
 * IDs, then that many floats, pairing the i-th ID with the i-th float dated with the given date.
 * The finished list is then assigned to Collection.
 */
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelvaNix.Model
{
    /// <summary>
    /// The values of a measurement read from the device's data storage (layout: see
    /// DataExchangeDirectoryWriter): one value model per ID entry, each with its value at the
    /// measurement's date.
    /// </summary>
    public class DataExchangeMeasureValues : AllMeasureValues
    {
        public DataExchangeMeasureValues(IBlobRepository repo, DeviceInfoModel deviceInfo) : base(repo, deviceInfo)
        {
        }

        public void ReadDataExchangeValues(List<byte> data, DateTime date)
        {
            var bytes = data.ToArray();
            // Fewer than four bytes give a count of zero, and so an empty collection.
            var count = bytes.Length >= 4 ? (int)BitConverter.ToUInt32(bytes, 0) : 0;
            var info = _deviceInfo.DeviceInfo;
            XmlResourceModel xmlRes = XmlRessourceFactory.Instance.GetResourceModelForDevice(info.MIN.Serial, $"{info.Country}");
            var collection = new ObservableCollection<MeasurementValueModel>();
            // Stops early when the data is short: with a count of 2, reading both entries needs 20
            // bytes (4 for the count, 8 for the IDs, 8 for the values).
            for (int i = 0; i < count && 4 + count * 4 + i * 4 + 4 <= bytes.Length; i++)
            {
                var id = new MeasurementID32 { Data = BitConverter.ToUInt32(bytes, 4 + i * 4) };
                var model = GetValueModel((ClientModels.Interfaces.IClientRepository)Repo, id, xmlRes.UnitLoader, xmlRes.MeasureLoader, (int)id.UnitID);
                model.AddValue(BitConverter.ToSingle(bytes, 4 + count * 4 + i * 4), date);
                collection.Add(model);
            }
            Collection = collection;
        }
    }
}
