using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;

namespace VelvaNix.Model
{
    /// <summary>
    /// The directory (the measurement IDs) of a measurement read from the device's data storage.
    /// The measurement's data is a 4-byte count N, N measurement IDs (4 bytes each), then N values
    /// (4-byte floats, see DataExchangeMeasureValues); an ID may repeat (a course of values).
    /// </summary>
    public class DataExchangeDirectoryWriter : DirectoryWriter
    {
        public DataExchangeDirectoryWriter(IBlobRepository repo) : base(repo)
        {
        }

        public void ReadDataExchangeValues(List<byte> data)
        {
            IDsToWrite = new List<MeasurementID32>();
            var bytes = data.ToArray();
            var count = bytes.Length >= 4 ? BitConverter.ToUInt32(bytes, 0) : 0;
            for (int i = 0; i < count && 4 + i * 4 + 4 <= bytes.Length; i++)
            {
                IDsToWrite.Add(new MeasurementID32 { Data = BitConverter.ToUInt32(bytes, 4 + i * 4) });
            }
            CountWrittenIDs = (uint)IDsToWrite.Count;
        }
    }
}
