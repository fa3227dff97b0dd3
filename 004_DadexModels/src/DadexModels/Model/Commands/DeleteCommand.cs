/*
 * Shared base for delete commands whose reply is a four-byte result code, which it publishes
 * through Deleted.
 */
using System;
using System.Collections.Generic;
using DatabaseClasses;
using SELROVIA.DADEx.Types;

namespace DadexModels.Model.Commands
{
    public abstract class DeleteCommand : DadexModelCommand
    {
        protected DeleteCommand(Commands command, IBlobRepository repo)
            : base(command, 2, repo)
        {
        }

        public int Result { get; set; }

        /// <summary>
        /// Only a result of exactly 1 counts as success.
        /// </summary>
        public bool DeletedSuccessfully => Result == 1;

        /// <summary>
        /// A reply shorter than four bytes leaves Result unchanged (0 on a new instance), and
        /// Deleted is raised either way.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 4)
            {
                Result = BitConverter.ToInt32(response.ToArray(), 0);
            }

            Deleted?.Invoke(this);
        }

        public event Action<DeleteCommand> Deleted;
    }
}
