/*
 * Variant of DateValue that stores the value as a 4-byte Int32 followed by 8 bytes of DateTime
 * ticks, 12 bytes per record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Helper;

namespace CommandCommunication.Model
{
    public class DateIntValue : DateValue
    {
        public DateIntValue(DateTime date, double value): base (date, value) { }
        public DateIntValue(ICollection<Byte> bytes,Int32 offset = 0) : base(bytes, offset){ ; }

        public new static int DataSize { get { return sizeof(int) + sizeof(Int64); } } //12
        
        public override List<byte> GetBytes()
        {
            // The cast to int truncates toward zero, so 3.7 is written as 3 and read back as 3.0.
            List<Byte> bytes = new List<Byte>(BitConverter.GetBytes((int)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            return bytes;
        }

        /// <summary>
        /// Runs from the base constructor. With too few bytes after offset it returns false and
        /// leaves Date and Value at their defaults.
        /// </summary>
        protected override bool ReadFromBytes(ICollection<Byte> bytes, Int32 offset = 0)
        {
            if (bytes.Count >= DataSize+ (offset))
            {
                Value = ((Double)BitConverter.ToInt32(bytes.ToArray(), offset)).ToDoubleOrNan();
                Int64 ticks = BitConverter.ToInt64(bytes.ToArray(), offset + sizeof(int));
                Date = new DateTime(ticks);
                return true;
            }
            return false;
        }
    }
}
