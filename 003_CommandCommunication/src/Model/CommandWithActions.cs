/*
 * Base command that collects answer bytes, decides when enough have arrived, and passes the result
 * to the OnSuccess callback.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using System;
using System.Collections.Generic;

namespace CommandCommunication.Model
{
    public class CommandWithActions : ICommandWithActions
    {

        public Action<List<byte>> OnSuccess { get; set; }
        public Action<Exception> OnError { get; set; }

        public int ToReceiveLength { get; set; }
        public byte ReceiveCounter { get; protected set; }

        public UInt16 CommandId { get; set; }
        public List<byte> Payload { get; set; }


        public List<byte> Answer { get; set; }

        /// <summary>
        /// Treats ToReceiveLength as a count of two-byte units and expects AppendAnswer to have
        /// created Answer already. Surplus bytes are cut off. Example: ToReceiveLength 5 with 12
        /// bytes received returns true and keeps the first 10. ReceiveCounter counts consecutive
        /// incomplete checks and drops back to 0 on completion.
        /// </summary>
        public virtual bool AllDataReceived()
        {
            Boolean dataReceived = Answer.Count >= (ToReceiveLength*2);

            if (Answer.Count > (ToReceiveLength * 2))
            {
                Answer = Answer.GetRange(0, (ToReceiveLength * 2));
            }

            ReceiveCounter = dataReceived ? (byte)0 : (byte)(ReceiveCounter + 1);

            return dataReceived;
        }

        public virtual void SendSuccess()
        {
            OnSuccess?.Invoke(Answer);
        }

        public virtual void AppendAnswer(IList<byte> data)
        {
            if (Answer == null) { Answer = new List<byte>(); }
            Answer.AddRange(data);
        }
    }
}
