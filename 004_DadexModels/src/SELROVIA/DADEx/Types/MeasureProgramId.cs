using System;
using System.Collections.Generic;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// One measure program of the device, 4 bytes: its number in the low word, bit 16 set when
    /// the device offers it.
    /// </summary>
    public struct MeasureProgramId
    {
        public int Id { get; set; }

        public bool IsAvailable { get; set; }

        public static explicit operator MeasureProgramId(List<byte> bytes)
        {
            var data = BitConverter.ToUInt32(bytes.ToArray(), 0);
            return new MeasureProgramId { Id = (int)(data & 0xFFFF), IsAvailable = (data & 0x10000) != 0 };
        }
    }
}
