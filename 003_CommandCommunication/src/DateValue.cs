/*
 * Holds a dated value and converts it to and from 12 bytes: the value as a 4-byte float, then the
 * date's 8-byte tick count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommandCommunication
{
	public class DateValue
	{
		public DateTime Date { get; set; }

		public double Value { get; set; }

		public static int DataSize() => sizeof(double) //DoubleValue
										+ sizeof(ulong); //DateTime.Ticks

		public virtual List<byte> GetBytes()
		{
			var data = new List<byte>(BitConverter.GetBytes((float)Value));
			data.AddRange(BitConverter.GetBytes(Date.Ticks));
			return data;
		}

		public virtual bool ReadFromBytes(ICollection<byte> byteList)
		{
			// Returns false and leaves the properties unchanged when fewer than 12 bytes are
			// given.
			if (byteList.Count >= sizeof(float) + sizeof(long))
			{
				Value = BitConverter.ToSingle(byteList.ToArray(), 0);
				var ticks = BitConverter.ToInt64(byteList.ToArray(), 4);
				Date = new DateTime(ticks);
				return true;
			}
			return false;
		}
	}
}
