using CommandCommunication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommandCommunication.Debugging
{
    /// <summary>
    /// Time-stamped value that also keeps the time of the device's answer (Date2): a 4-byte float,
    /// then Date.Ticks and Date2.Ticks, 20 bytes in all.
    /// </summary>
    public class DateDateValue : DateValue
    {
        public DateDateValue(DateTime date, DateTime? date2, double value) : base(date, value)
        {
            Date2 = date2;
        }

        public DateDateValue(ICollection<byte> bytes, int offset = 0) : base(bytes, offset) { }

        public DateTime? Date2 { get; set; }

        public new static int DataSize => sizeof(float) + 2 * sizeof(long);

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();
            bytes.AddRange(BitConverter.GetBytes((Date2 ?? Date).Ticks));
            return bytes;
        }

        protected override bool ReadFromBytes(ICollection<byte> bytes, int offset = 0)
        {
            if (!base.ReadFromBytes(bytes, offset) || bytes.Count < offset + DataSize)
                return false;
            Date2 = new DateTime(BitConverter.ToInt64(bytes.ToArray(), offset + DataSize - sizeof(long)));
            return true;
        }
    }

    /// <summary>
    /// As DateDateValue with the value as a 4-byte int.
    /// </summary>
    public class DateDateIntValue : DateDateValue
    {
        public DateDateIntValue(DateTime date, DateTime? date2, double value) : base(date, date2, value) { }

        public DateDateIntValue(ICollection<byte> bytes, int offset = 0) : base(bytes, offset) { }

        public override List<byte> GetBytes()
        {
            var bytes = new List<byte>(BitConverter.GetBytes((int)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            bytes.AddRange(BitConverter.GetBytes((Date2 ?? Date).Ticks));
            return bytes;
        }

        protected override bool ReadFromBytes(ICollection<byte> bytes, int offset = 0)
        {
            if (bytes.Count < offset + DataSize)
                return false;
            var array = bytes.ToArray();
            Value = BitConverter.ToInt32(array, offset);
            Date = new DateTime(BitConverter.ToInt64(array, offset + sizeof(int)));
            Date2 = new DateTime(BitConverter.ToInt64(array, offset + sizeof(int) + sizeof(long)));
            return true;
        }
    }

    /// <summary>
    /// As DateDateValue with the value as a 4-byte unsigned int.
    /// </summary>
    public class DateDateUIntValue : DateDateValue
    {
        public DateDateUIntValue(DateTime date, DateTime? date2, double value) : base(date, date2, value) { }

        public DateDateUIntValue(ICollection<byte> bytes, int offset = 0) : base(bytes, offset) { }

        public override List<byte> GetBytes()
        {
            var bytes = new List<byte>(BitConverter.GetBytes((uint)Value));
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            bytes.AddRange(BitConverter.GetBytes((Date2 ?? Date).Ticks));
            return bytes;
        }

        protected override bool ReadFromBytes(ICollection<byte> bytes, int offset = 0)
        {
            if (bytes.Count < offset + DataSize)
                return false;
            var array = bytes.ToArray();
            Value = BitConverter.ToUInt32(array, offset);
            Date = new DateTime(BitConverter.ToInt64(array, offset + sizeof(uint)));
            Date2 = new DateTime(BitConverter.ToInt64(array, offset + sizeof(uint) + sizeof(long)));
            return true;
        }
    }
}
