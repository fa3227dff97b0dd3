/*
 * Asks the device how many sites are stored and publishes the number through CountOfSitesChanged.
 */
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetCountOfSitesCommand : DadexModelCommand
    {
        public GetCountOfSitesCommand(IBlobRepository repo)
            : base(Commands.CountOfSites, 2, repo)
        {
        }

        public int CountOfSites { get; set; }

        /// <summary>
        /// The first four reply bytes are read as a signed count. A shorter reply keeps the
        /// previous value and still raises the event.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 4)
            {
                CountOfSites = BitConverter.ToInt32(response.ToArray(), 0);
            }

            CountOfSitesChanged?.Invoke(this);
        }

        public event Action<GetCountOfSitesCommand> CountOfSitesChanged;
    }
}
