/*
 * Converts the four measure info bytes between a byte list and named fields, in the order program,
 * fuel, O2 reference, purge limit. The byte[] conversion writes them back in the same order, so a
 * round trip keeps the bytes.
 */
using System;
using System.Collections.Generic;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// What the device measures, 4 bytes: measure program, fuel number, O2 reference and purge
    /// limit.
    /// </summary>
    public struct MeasureInfo32
    {
        public byte MeasureProgram { get; set; }

        public byte FuelNumber { get; set; }

        public byte O2Ref { get; set; }

        public byte PurgeLimit { get; set; }

        public static implicit operator MeasureInfo32(List<byte> bytes)
        {
            // Bytes after the fourth are ignored, so a longer list works; fewer than four throw
            // instead of being read short.
            if (bytes.Count < 4)
                throw new ArgumentException("MeasureInfo32 needs 4 bytes", nameof(bytes));
            return new MeasureInfo32 { MeasureProgram = bytes[0], FuelNumber = bytes[1], O2Ref = bytes[2], PurgeLimit = bytes[3] };
        }

        public static implicit operator byte[](MeasureInfo32 info) => new[] { info.MeasureProgram, info.FuelNumber, info.O2Ref, info.PurgeLimit };
    }
}
