/*
 * Gathers an answer sent as several packets, each opening with an 8-byte header whose bytes 4 and
 * 6 hold the packet number and the packet total. SetToReceiveLength must precede each packet: it
 * raises the cumulative byte target and clears the header, so AppendAnswer takes the next chunk's
 * first 8 bytes as that packet's header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommandCommunication
{
	/// <summary>
	///     Class With Actions it can be defined on sucess and on Fail
	/// </summary>
	public class Command402WithActions : CommandWithActions
	{
		private List<byte> _frameBuffer;

		private int _receivedBytes;

		#region properties

		/// <summary>
		///     Number of Packet in the Frame
		/// </summary>
		private short PacketNr
		{
			get
			{
				if (_frameBuffer?.Count >= 8)
				{
					return BitConverter.ToInt16(_frameBuffer.ToArray(), 4);
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		///     Number of Packets overall
		/// </summary>
		private short CountAllPackets
		{
			get
			{
				if (_frameBuffer?.Count >= 8)
				{
					return BitConverter.ToInt16(_frameBuffer.ToArray(), 6);
				}
				else
				{
					return -1;
				}
			}
		}

		#endregion properties

		public override bool AllDataReceived()
		{
			if (Answer != null)
			{
				var result = Answer.Count >= ToReceiveLength;
				if (result)
				{
					// Amounts to setting _receivedBytes to ToReceiveLength, so the next
					// SetToReceiveLength adds to it: a target of 100, then a call with 50, gives
					// 150.
					_receivedBytes += ToReceiveLength - _receivedBytes;
					// Only the packet whose number equals the total ends reception.
					result &= PacketNr == CountAllPackets;
					ReceiveCounter = 0;
				}
				else
				{
					ReceiveCounter++;
				}
				return result;
			}
			else
			{
				return false;
			}
		}

		public override void AppendAnswer(IList<byte> data)
		{
			if (_frameBuffer == null)
			{
				// Later chunks of the same packet go whole into Answer.
				_frameBuffer = new List<byte>(data.Take(8));
				if (Answer == null)
				{
					Answer = new List<byte>(data.Skip(8));
				}
				else
				{
					Answer.AddRange(data.Skip(8));
				}
			}
			else
			{
				Answer.AddRange(data);
			}
		}

		public override void SendSuccess()
		{
			if (PacketNr == CountAllPackets)
			{
				OnSuccess?.Invoke(Answer);
			}
			else
			{
				OnError?.Invoke(new Exception($"Error with Packetcount: PacketNr: {PacketNr}, CountAllPackets: {CountAllPackets}"));
			}
		}

		public void SetToReceiveLength(int toReceiveTotalLength)
		{
			ToReceiveLength = toReceiveTotalLength + _receivedBytes;
			_frameBuffer = null;
		}
	}
}
