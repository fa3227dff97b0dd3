using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using System.Collections.Generic;
using System.Linq;

namespace BTCommandCommunication.Helper
{
    /// <summary>
    /// Frames one command for the serial Bluetooth link and assembles its answer; the twin of
    /// HIDDataHelper without report ID and report chunks. A request is one frame: command high
    /// byte, command low byte, send counter, receive counter, total word count, word count of this
    /// frame, payload. The device answers with frames of command high byte, command low byte, total
    /// word count, word count of this frame, data; the frames of one answer follow each other on
    /// the stream without further requests and may be split over several reads. An error answer
    /// has the high bit of the command high byte set and carries the GeneralError32 number.
    /// </summary>
    public class BTDataHelper
    {
        private const int ResponseHeaderLength = 4;

        /// <summary>
        /// Bytes read but not yet a whole frame.
        /// </summary>
        private readonly List<byte> _received = new List<byte>();

        public BTDataHelper(ICommandWithActions command)
        {
            Command = command;
        }

        public ICommandWithActions Command { get; }

        public bool IsBusy { get; private set; }

        private byte GetCommand0()
        {
            return (byte)((Command.CommandId & 0xff00) >> 8);
        }

        private byte GetCommand1()
        {
            return (byte)(Command.CommandId & 0x00ff);
        }

        /// <summary>
        /// The whole request in one frame, so both counters stay 0. Sent again unchanged while
        /// the device is busy.
        /// </summary>
        public IList<byte> GetData()
        {
            var words = (byte)(Command.Payload.Count / 2);
            var data = new List<byte> { GetCommand0(), GetCommand1(), 0, 0, words, words };
            data.AddRange(Command.Payload);
            return data;
        }

        /// <summary>
        /// Takes the bytes of one read and appends the data of every whole answer frame to the
        /// command. True once the command has all its data (its success callback has then run);
        /// false while more is to come, and on an error answer, after which IsBusy tells whether
        /// the device was busy.
        /// </summary>
        public bool IsResponseComplete(byte[] data)
        {
            IsBusy = false;
            _received.AddRange(data);
            while (_received.Count >= ResponseHeaderLength)
            {
                // Lengths are in words: a frame with 3 in its fourth byte carries 6 data bytes.
                var frameLength = ResponseHeaderLength + _received[3] * 2;
                if (_received.Count < frameLength)
                {
                    return false;
                }
                var frame = _received.GetRange(0, frameLength);
                _received.RemoveRange(0, frameLength);

                if (GeneralError32.IsError(frame.ToArray()))
                {
                    var errorState = (ErrorState)(int)((GeneralError32)(BusyState)frame.Skip(ResponseHeaderLength).Take(4).ToArray()).ErrorNumber;
                    IsBusy = errorState == ErrorState.IsBusy;
                    _received.Clear();
                    return false;
                }
                if (frame[0] != GetCommand0() || frame[1] != GetCommand1())
                {
                    continue;
                }
                // A 402 answer comes in packets, each with an 8-byte packet header; the length of
                // the packet's data is set at its first frame.
                if (Command.ReceiveCounter == 0 && Command is Command402WithActions command402WithActions)
                {
                    command402WithActions.SetToReceiveLength(frame[2] * 2 - 8);
                }
                Command.AppendAnswer(frame.GetRange(ResponseHeaderLength, frameLength - ResponseHeaderLength));
                if (Command.AllDataReceived())
                {
                    Command.SendSuccess();
                    return true;
                }
            }
            return false;
        }
    }
}
