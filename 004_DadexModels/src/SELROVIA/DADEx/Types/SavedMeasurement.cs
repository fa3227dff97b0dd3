using SELROVIA.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// Header of a measurement stored in the device, 12 bytes: date (seconds since 1970), measure
    /// info, reference of its site.
    /// </summary>
    public struct SavedMeasurement
    {
        public DateTime Date { get; set; }

        public MeasureInfo32 MCI { get; set; }

        public uint SiteRef { get; set; }

        public static implicit operator SavedMeasurement(byte[] bytes) => new SavedMeasurement
        {
            Date = Calendar.UInt32ToDateTime(BitConverter.ToUInt32(bytes, 0), Calendar.DateType.D1970),
            MCI = bytes.Skip(4).Take(4).ToList(),
            SiteRef = BitConverter.ToUInt32(bytes, 8)
        };

        public static implicit operator SavedMeasurement(List<byte> bytes) => bytes.ToArray();
    }

    /// <summary>
    /// The references of a stored measurement: its site and itself.
    /// </summary>
    public struct SavedMeasurementReferences
    {
        public uint SiteRef { get; set; }

        public uint MeasurementRef { get; set; }
    }

    /// <summary>
    /// Directory entry of a measurement stored in the device, 16 bytes: date (seconds since 1970),
    /// measure info, site reference, measurement reference.
    /// </summary>
    public struct SavedMeasurementInfo
    {
        public DateTime Date { get; set; }

        public MeasureInfo32 MCI { get; set; }

        public SavedMeasurementReferences References { get; set; }

        public static implicit operator SavedMeasurementInfo(byte[] bytes) => new SavedMeasurementInfo
        {
            Date = Calendar.UInt32ToDateTime(BitConverter.ToUInt32(bytes, 0), Calendar.DateType.D1970),
            MCI = bytes.Skip(4).Take(4).ToList(),
            References = new SavedMeasurementReferences
            {
                SiteRef = BitConverter.ToUInt32(bytes, 8),
                MeasurementRef = BitConverter.ToUInt32(bytes, 12)
            }
        };
    }
}
