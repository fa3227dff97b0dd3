/*
 * Splits a command's payload into HID output reports and gathers the device's replies for that
 * command. GetNextData builds each report from a seven-byte header (report ID, both command ID
 * bytes, send and receive counters, total payload words, words in this report) plus a payload
 * chunk. It returns null once the remaining payload is used up. IsResponseComplete checks each
 * reply for busy or waiting states and a matching command ID, passes the data to the command, and
 * reloads the payload when another request is needed. Both share the counters and the
 * remaining-payload list, so each reply decides what the next GetNextData returns.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HIDCommandCommunication.Helper
{
    public class HIDDataHelper
    {
        private List<byte> _buffer;
        /// <summary>
        /// Bytes of the payload not yet sent. It is null once the last chunk has been taken, which
        /// makes GetNextData return null.
        /// </summary>
        private List<byte> _payload;
        private int _toReceiveTotalLength;
        private int _actualReceivedLength;
        private readonly int _responseHeaderLength;
        private readonly int _outputBufferLength;
        /// <summary>
        /// Payload length in two-byte words, written into every header; 12 payload bytes give 6.
        /// </summary>
        private byte _dataLengthTotal;

        public ICommandWithActions Command { get; set; }

        public byte ReportID { get; set; }
        public byte SendCounter { get; set; }
        public byte ReceiveCounter { get; set; }

        public bool IsBusy { get; private set; }
        public bool IsWaiting { get; private set; }

        public HIDDataHelper(ICommandWithActions command, int outputBufferLength)
        {
            _responseHeaderLength = 5;
            Command = command;
            _dataLengthTotal = (byte)(Command.Payload?.Count / 2);
            MakePayload();
            _outputBufferLength = outputBufferLength;
            ReportID = 0;
            SendCounter = 0;
            ReceiveCounter = 0;
        }

        private void MakePayload()
        {
            _payload = new List<byte>(Command.Payload);
        }

        private List<byte> GetPayloadForThisMessage()
        {
            if (_payload != null)
            {
                if (_payload.Count + _buffer.Count <= _outputBufferLength)
                {
                    var result = _payload.ToList();
                    _payload = null;
                    return result;
                }
                else
                {
                    // For an output length of 64 and the seven-byte header, this takes 58 bytes,
                    // giving a 65-byte report. The rest stays in _payload, and SendCounter
                    // advances for the next report, after the current header has already been
                    // built.
                    var rangeCount = _outputBufferLength - (_buffer.Count - 1);
                    var result = _payload.GetRange(0, rangeCount);
                    _payload = _payload.GetRange(rangeCount, _payload.Count - rangeCount);
                    SendCounter++;
                    return result;
                }
            }
            // With no payload left, the command payload is reloaded and the split starts again.
            MakePayload();
            return GetPayloadForThisMessage();
        }

        private byte GetCommand0()
        {
            return (byte)((Command.CommandId & 0xff00) >> 8);
        }

        private byte GetCommand1()
        {
            return (byte)(Command.CommandId & 0x00ff);
        }

        public IList<byte> GetNextData()
        {
            if (_payload != null)
            {
                lock (this)
                {
                    // The last byte is a placeholder for this report's word count, filled in once
                    // the chunk size is known.
                    _buffer = new List<byte>() { ReportID, GetCommand0(), GetCommand1(), SendCounter, ReceiveCounter, _dataLengthTotal, 0 };
                    var payload = GetPayloadForThisMessage();
                    _buffer[_buffer.Count - 1] = (byte)(payload.Count / 2);
                    _buffer.AddRange(payload);
                }
                return _buffer;
            }
            return null;
        }

        private static ErrorState GetErrorState(List<byte> response)
        {
            // The bytes after the report ID are tested for an error, and the error number comes
            // from the four bytes at offset 5. Otherwise -1 matches no case in the switch below.
            if (GeneralError32.IsError(response.Skip(1).ToArray()))
            {
                return (ErrorState)(int)((GeneralError32)(BusyState)response.Skip(5).Take(4).ToArray()).ErrorNumber;
            }
            return (ErrorState)(-1);
        }

        public bool IsWriteCommand(List<byte> response)
        {
            if (response.Count < 3)
            {
                return false;
            }
            return response[1] == GetCommand0() &&
                   response[2] == GetCommand1();
        }

        public bool IsResponseComplete(List<byte> response)
        {
            IsBusy = false;
            IsWaiting = false;
            var errorState = GetErrorState(response);
            switch (errorState)
            {
                case ErrorState.IsBusy:
                    // When busy, the whole payload is reloaded so the next GetNextData resends it
                    // from the start.
                    MakePayload();
                    IsBusy = true;
                    return false;
                case ErrorState.IsWaiting:
                    // When waiting, counters and lengths are zeroed and the payload emptied, so
                    // the next report is a bare header carrying no data.
                    SendCounter = ReceiveCounter = _dataLengthTotal = 0;
                    _payload = new List<byte>(Array.Empty<byte>());
                    IsWaiting = true;
                    return false;
            }
            if (response.Count < _responseHeaderLength)
            {
                return false;
            }
            if (!IsWriteCommand(response))
            {
                return false;
            }
            // Bytes 3 and 4 hold the total and this report's data length in words. For example, 10
            // and 4 mean 20 bytes in all and 8 here, so the response needs at least 13 bytes.
            _toReceiveTotalLength = response[3] * 2;
            _actualReceivedLength = response[4] * 2;
            if (response.Count >= _responseHeaderLength + _actualReceivedLength)
            {
                if (Command.ReceiveCounter == 0)
                {
                    // Only on the first chunk does a 402 command get its expected length, which is
                    // the total less eight bytes.
                    if (Command is Command402WithActions command402WithActions)
                    {
                        command402WithActions.SetToReceiveLength(_toReceiveTotalLength - 8);
                    }
                }
                Command.AppendAnswer(response.GetRange(_responseHeaderLength, _actualReceivedLength));
                if (Command.AllDataReceived())
                {
                    Command.SendSuccess();
                    return true;
                }
                // More data is due. The receive counter is taken from the command and the payload
                // reloaded, so the next report repeats the request with the new counter.
                ReceiveCounter = Command.ReceiveCounter;
                MakePayload();
            }
            return false;
        }
    }
}
