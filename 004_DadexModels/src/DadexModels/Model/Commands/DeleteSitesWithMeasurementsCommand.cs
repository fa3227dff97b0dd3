/*
 * Sends the command that deletes sites together with their measurements. DeleteCommand reports the
 * outcome through Result and Deleted.
 */
using SELROVIA.DADEx.Types;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class DeleteSitesWithMeasurementsCommand : DeleteCommand
    {
        public DeleteSitesWithMeasurementsCommand(IBlobRepository repo)
            : base(Commands.DeleteSitesWithMeasurements, repo)
        {
        }
    }
}
