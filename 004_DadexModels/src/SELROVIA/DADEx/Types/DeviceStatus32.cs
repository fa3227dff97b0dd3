using System;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// The device's status, 4 registers: the MSC1 word (bit 0 asks the PC to fetch stored
    /// measurements, bits 16-31 count them), then the number of measure values and of measure
    /// programs as 2-byte words.
    /// </summary>
    public struct DeviceStatus32
    {
        public uint MSC1 { get; set; }

        public uint CountMeasureValue { get; set; }

        public uint CountMeasurePrograms { get; set; }

        public bool RequestForDataTransfer => (MSC1 & 0x1) != 0;

        public uint CountMultiMeasurements => MSC1 >> 16;

        public static implicit operator DeviceStatus32(byte[] bytes)
        {
            var data = new byte[8];
            Array.Copy(bytes, data, Math.Min(bytes.Length, data.Length));
            return new DeviceStatus32
            {
                MSC1 = BitConverter.ToUInt32(data, 0),
                CountMeasureValue = BitConverter.ToUInt16(data, 4),
                CountMeasurePrograms = BitConverter.ToUInt16(data, 6)
            };
        }
    }
}
