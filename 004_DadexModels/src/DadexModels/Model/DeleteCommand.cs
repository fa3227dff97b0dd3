/*
 * Base for delete commands: the device answers with a 32-bit result, stored in Result and
 * announced through Deleted, and only a result of 1 counts as success.
 */
using CommandCommunication.Interface;
using DatabaseClasses;
using System;
using System.Collections.Generic;

namespace DadexModels.Model
{
    public abstract class DeleteCommand : CommandDadexModel
    {
        public event Action<DeleteCommand> Deleted;
        protected DeleteCommand(Commands command, IBlobRepository repo) : base(command, 2, repo)
        {

        }

        public int Result { get; set; }

        public bool WasDeletingSuccessfull()
        {
            return Result == 1;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // A reply under 4 bytes leaves Result as it was and raises no event.
            if (response.Count >= 4)
            {
                Result = BitConverter.ToInt32(response.ToArray(), 0);
                Deleted?.Invoke(this);
            }
        }
    }
}
