/*
 * Time-stamped measurement value that converts to and from a fixed binary record: the value first,
 * then the DateTime ticks as an Int64. The base layout uses a 4-byte float, 12 bytes in all.
 * Subclasses override GetBytes and ReadFromBytes and hide DataSize to store wider or integer
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.Helper;

namespace CommandCommunication.Model
{
    public class DateValue
    {
        public DateValue() { }

        public DateValue(DateTime date, double value)
        {
            Date = date;
            Value = value;
        }

        /// <summary>
        /// Parsing goes to the virtual ReadFromBytes, so a subclass override decides the layout.
        /// Its boolean result is discarded here.
        /// </summary>
        public DateValue(ICollection<Byte> bytes, Int32 offset = 0)
        {
            ReadFromBytes(bytes, offset);
        }

        public DateTime Date { get; set; }

        public double Value { get; set; }

        public static int DataSize { get { return sizeof(float) + sizeof(Int64); } } //12
        public int Size { get { return DataSize; } }

        public virtual List<byte> GetBytes()
        {
            List<Byte> bytes = new List<Byte>(BitConverter.GetBytes((float)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            return bytes;
        }

        protected virtual bool ReadFromBytes(ICollection<Byte> bytes, Int32 offset = 0)
        {
            if (bytes.Count >= DataSize+ (offset))
            {
                Value = ((Double)BitConverter.ToSingle(bytes.ToArray(), offset)).ToDoubleOrNan();
                Int64 ticks = BitConverter.ToInt64(bytes.ToArray(), offset + sizeof(float));
                Date = new DateTime(ticks);
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            // Prints the time with five fractional second digits and the value with three
            // decimals, so 1.23456 shows as 1.235.
            return $"{Date:HH:mm:ss,fffff}, {Value:F3}";
        }
    }
}
