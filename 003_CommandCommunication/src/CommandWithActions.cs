/*
 * Base command that buffers answer bytes, reports completion once twice ToReceiveLength bytes have
 * arrived, and passes Answer to OnSuccess.
 */
using CommandCommunication.Interface;
using System;
using System.Collections.Generic;

namespace CommandCommunication
{
	public class CommandWithActions : ICommandWithActions
	{
		public List<byte> Payload { get; set; }

		public ushort CommandId { get; set; }

		public Action<List<byte>> OnSuccess { get; set; }

		public Action<Exception> OnError { get; set; }

		public int ToReceiveLength { get; set; }

		public List<byte> Answer { get; set; }

		public byte ReceiveCounter { get; protected set; }

		public virtual bool AllDataReceived()
		{
			var result = (Answer?.Count ?? 0) >= (ToReceiveLength * 2); // hex

			// Extra bytes are cut off: a ToReceiveLength of 5 with 12 bytes keeps the first 10.
			if ((Answer?.Count ?? 0) > ToReceiveLength * 2)
			{
				Answer = Answer.GetRange(0, ToReceiveLength * 2);
			}

			// Counts consecutive incomplete checks, and the byte cast wraps to 0 after 255.
			ReceiveCounter = result == true ? (byte)0 : (byte)(ReceiveCounter + 1);
			return result;
		}

		public virtual void SendSuccess()
		{
			OnSuccess?.Invoke(Answer);
		}

		public virtual void AppendAnswer(IList<byte> data)
		{
			Answer = Answer ?? new List<byte>();
			Answer.AddRange(data);
		}
	}
}
