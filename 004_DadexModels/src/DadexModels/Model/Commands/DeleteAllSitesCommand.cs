/*
 * Sends the delete-all-sites command. DeleteCommand reports the outcome through Result and
 * Deleted.
 */
using SELROVIA.DADEx.Types;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class DeleteAllSitesCommand : DeleteCommand
    {
        public DeleteAllSitesCommand(IBlobRepository repo)
            : base(Commands.DeleteAllSites, repo)
        {
        }
    }
}
