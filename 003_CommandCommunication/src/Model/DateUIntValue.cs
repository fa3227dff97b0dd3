/*
 * Variant of DateValue that stores the value as a 4-byte UInt32 followed by 8 bytes of DateTime
 * ticks, 12 bytes per record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Helper;

namespace CommandCommunication.Model
{
    public class DateUIntValue : DateValue
    {
        public DateUIntValue(DateTime date, double value): base (date, value) { }
        public DateUIntValue(ICollection<Byte> bytes,Int32 offset = 0) : base(bytes, offset){ ; }

        public new static int DataSize { get { return sizeof(uint) + sizeof(Int64); } } //12
        
        public override List<byte> GetBytes()
        {
            // The cast to uint drops any fraction, so 7.9 is written as 7.
            List<Byte> bytes = new List<Byte>(BitConverter.GetBytes((uint)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            return bytes;
        }

        /// <summary>
        /// Example: offset 12 requires at least 24 bytes, with the value at bytes 12 to 15 and the
        /// ticks at 16 to 23. Shorter input leaves the defaults from construction.
        /// </summary>
        protected override bool ReadFromBytes(ICollection<Byte> bytes, Int32 offset = 0)
        {
            if (bytes.Count >= DataSize+ (offset))
            {
                Value = ((Double)BitConverter.ToUInt32(bytes.ToArray(), offset)).ToDoubleOrNan();
                Int64 ticks = BitConverter.ToInt64(bytes.ToArray(), offset + sizeof(uint));
                Date = new DateTime(ticks);
                return true;
            }
            return false;
        }
    }
}
