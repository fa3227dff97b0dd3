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
            var bytes = new List<byte>(GetValueBytes());
            bytes.AddRange(BitConverter.GetBytes(Date.Ticks));
            bytes.AddRange(BitConverter.GetBytes((Date2 ?? Date).Ticks));
            return bytes;
        }

        protected override bool ReadFromBytes(ICollection<byte> bytes, int offset = 0)
        {
            if (bytes.Count < offset + DataSize)
                return false;
            var array = bytes.ToArray();
            Value = ReadValue(array, offset);
            Date = new DateTime(BitConverter.ToInt64(array, offset + 4));
            Date2 = new DateTime(BitConverter.ToInt64(array, offset + 4 + sizeof(long)));
            return true;
        }

        /// <summary>
        /// The 4 bytes of the value.
        /// </summary>
        protected virtual byte[] GetValueBytes() => BitConverter.GetBytes((float)Value);

        protected virtual double ReadValue(byte[] bytes, int offset) => BitConverter.ToSingle(bytes, offset);
    }

    /// <summary>
    /// As DateDateValue with the value as a 4-byte int.
    /// </summary>
    public class DateDateIntValue : DateDateValue
    {
        public DateDateIntValue(DateTime date, DateTime? date2, double value) : base(date, date2, value) { }

        public DateDateIntValue(ICollection<byte> bytes, int offset = 0) : base(bytes, offset) { }

        protected override byte[] GetValueBytes() => BitConverter.GetBytes((int)Value);

        protected override double ReadValue(byte[] bytes, int offset) => BitConverter.ToInt32(bytes, offset);
    }

    /// <summary>
    /// As DateDateValue with the value as a 4-byte unsigned int.
    /// </summary>
    public class DateDateUIntValue : DateDateValue
    {
        public DateDateUIntValue(DateTime date, DateTime? date2, double value) : base(date, date2, value) { }

        public DateDateUIntValue(ICollection<byte> bytes, int offset = 0) : base(bytes, offset) { }

        protected override byte[] GetValueBytes() => BitConverter.GetBytes((uint)Value);

        protected override double ReadValue(byte[] bytes, int offset) => BitConverter.ToUInt32(bytes, offset);
    }
}
