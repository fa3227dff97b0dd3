/*
 * Sends the delete-all-measurements command. DeleteCommand reports the outcome through Result and
 * the Deleted event.
 */
using SELROVIA.DADEx.Types;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class DeleteAllMeasurementsCommand : DeleteCommand
    {
        public DeleteAllMeasurementsCommand(IBlobRepository repo)
            : base(Commands.DeleteAllMeasurements, repo)
        {
        }
    }
}
