/*
 * Reassembles a multi-packet answer in which each packet begins with an 8-byte header: an Int16
 * packet number at byte 4 and an Int16 total packet count at byte 6. AppendAnswer strips each
 * header into _frameBuffer and adds only the payload to Answer. SetToReceiveLength must be called
 * for each packet to raise the cumulative expected length and clear the header buffer.
 * AllDataReceived and SendSuccess accept the answer only when the header's packet number equals
 * its total count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandCommunication.Interface;

namespace CommandCommunication.Model
{
    public class Command402WithActions : CommandWithActions
    {
        /// <summary>
        /// Holds the current packet's header bytes, at most 8. Null means the next bytes received
        /// start a new header.
        /// </summary>
        private List<byte> _frameBuffer;
        private Int32 _receivedBytes;

        /// <summary>
        /// Both header fields read -1 until all 8 header bytes are present.
        /// </summary>
        private Int16 PacketNr
        {
            get { return _frameBuffer?.Count >= 8 ? BitConverter.ToInt16(_frameBuffer.ToArray(), 4) : (Int16) (-1); }
        }

        private Int16 CountAllPackets
        {
            get { return _frameBuffer?.Count >= 8 ? BitConverter.ToInt16(_frameBuffer.ToArray(), 6) : (Int16)(-1); }
        }

        public override bool AllDataReceived()
        {
            if (Answer == null)
            {
                return false;
            }
            Boolean dataReceived = Answer.Count >= ToReceiveLength;
            if (dataReceived)
            {
                // This amounts to setting _receivedBytes to ToReceiveLength, which becomes the
                // base for the next SetToReceiveLength.
                _receivedBytes += ToReceiveLength - _receivedBytes;
                dataReceived &= PacketNr == CountAllPackets;
                ReceiveCounter = 0;
            }
            else
            {
                ReceiveCounter++;
            }
            return dataReceived;
        }

        public override void AppendAnswer(IList<Byte> data)
        {
            if (SetFramebuffer(ref data))
            {
                if (Answer == null)
                {
                    Answer = new List<byte>(data);
                }
                else
                {
                    Answer.AddRange(data);
                }
            }
        }

        /// <summary>
        /// Returns true once 8 header bytes are collected and replaces data with the bytes after
        /// the header. A header split across calls is completed from the front of later chunks.
        /// Example: 5 bytes and then 10 bytes give false and then true, with the last 7 bytes left
        /// as payload.
        /// </summary>
        private Boolean SetFramebuffer(ref IList<byte> data)
        {
            if (_frameBuffer == null)
            {
                _frameBuffer = data.Count < 8 ? data.ToList().GetRange(0, data.Count) : data.ToList().Take(8).ToList();
                if (_frameBuffer.Count >= 8)
                {
                    data = data.Skip(8).ToList();
                }
                return _frameBuffer.Count == 8;
            }
            else if (_frameBuffer.Count < 8)
            {
                for (Int32 i = 0; i < data.Count; i++)
                {
                    _frameBuffer.Add(data[i]);

                    if (_frameBuffer.Count == 8)
                    {
                        data = data.Skip(i + 1).ToList();
                        return true;
                    }
                }
                return false;
            }

            return true;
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

        /// <summary>
        /// The expected length is cumulative because Answer keeps every packet's payload. After a
        /// 100-byte packet, SetToReceiveLength(50) gives 150.
        /// </summary>
        public void SetToReceiveLength(Int32 toReceiveTotalLength)
        {
            ToReceiveLength = toReceiveTotalLength + _receivedBytes;
            _frameBuffer = null;
        }

        public void TrySetReceiveLength()
        {
            if (CountAllPackets > 0)
            {
                ToReceiveLength = PacketNr;
            }
        }
    }
}
