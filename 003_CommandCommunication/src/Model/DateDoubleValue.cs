/*
 * Variant of DateValue whose record is an 8-byte double followed by 8 bytes of DateTime ticks, 16
 * bytes in all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Helper;

namespace CommandCommunication.Model
{
    public class DateDoubleValue : DateValue
    {
        public DateDoubleValue(DateTime date, double value) : base(date, value) { }
        /// <summary>
        /// The base constructor calls ReadFromBytes virtually, so this class's 16-byte layout is
        /// parsed. If too few bytes remain after offset, Date and Value keep their defaults.
        /// </summary>
        public DateDoubleValue(ICollection<Byte> bytes, Int32 offset = 0) : base(bytes, offset) { ; }

        public new static int DataSize { get { return sizeof(double) + sizeof(long); } } //16

        public override List<byte> GetBytes()
        {
            List<Byte> bytes = new List<Byte>(BitConverter.GetBytes((double)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            return bytes;
        }

        /// <summary>
        /// Example: offset 4 needs at least 20 bytes, with the value at bytes 4 to 11 and the ticks
        /// at 12 to 19.
        /// </summary>
        protected override bool ReadFromBytes(ICollection<byte> bytes, int offset = 0)
        {
            if (bytes.Count >= DataSize + (offset))
            {
                Value = BitConverter.ToDouble(bytes.ToArray(), offset).ToDoubleOrNan();
                Int64 ticks = BitConverter.ToInt64(bytes.ToArray(), offset + sizeof(double));
                Date = new DateTime(ticks);
                return true;
            }
            return false;
        }
    }
}
