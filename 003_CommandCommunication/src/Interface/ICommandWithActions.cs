using System;
using System.Collections.Generic;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// One command to a device: its payload, the callbacks for the answer, and the assembly of an
    /// answer that arrives in parts.
    /// </summary>
    public interface ICommandWithActions
    {
        Action<List<byte>> OnSuccess { get; set; }

        Action<Exception> OnError { get; set; }

        ushort CommandId { get; set; }

        List<byte> Payload { get; set; }

        byte ReceiveCounter { get; }

        bool AllDataReceived();

        void SendSuccess();

        void AppendAnswer(IList<byte> data);
    }
}
