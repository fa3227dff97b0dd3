/*
 * Base for commands sent to the command address with a read-write state and no expected reply
 * length. Their payload starts with a four-byte command code, so a bare command sends a length of
 * 2. Requests go out as Command402WithActions. Blob storage is not supported: GetBlobData and
 * GetTypeID throw NotSupportedException.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DatabaseClasses;
using System;
using System.Collections.Generic;

namespace DadexModels.Model.Commands
{
    public abstract class DadexModelCommand : DadexDataModel
    {
        protected DadexModelCommand(Commands command, int modbusLength, IBlobRepository repo)
            : base(CommandState.ReadWrite, Address.Commands, modbusLength, 0, repo)
        {
            Command = command;
        }

        protected Commands Command { get; set; }

        public override byte[] GetBlobData() => throw new NotSupportedException();
        protected override int GetTypeID() => throw new NotSupportedException();

        protected override IList<byte> GetPayloadBytes()
        {
            return BitConverter.GetBytes((uint)Command);
        }

        protected override ICommandWithActions GetCommand()
        {
            return new Command402WithActions
            {
                Payload = GetPayload(),
                CommandId = (ushort)CommandId,
                OnSuccess = OnBlobSuccess,
                OnError = OnError
            };
        }
    }
}
