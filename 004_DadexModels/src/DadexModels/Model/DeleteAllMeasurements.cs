/*
 * Three delete commands that differ only in the command code they pass to DeleteCommand, which
 * handles sending and decoding the result.
 */
using DatabaseClasses;

namespace DadexModels.Model
{
    public class DeleteAllMeasurements : DeleteCommand
    {
        public DeleteAllMeasurements(IBlobRepository repo) : base(Commands.DeleteAllMeasurements, repo)
        {
        }
    }

    public class DeleteAllSitesCommand : DeleteCommand
    {
        public DeleteAllSitesCommand(IBlobRepository repo) : base(Commands.DeleteAllSites, repo)
        {
        }
    }

    public class DeleteSitesWithMeasurementsCommand : DeleteCommand
    {
        public DeleteSitesWithMeasurementsCommand(IBlobRepository repo) : base(Commands.DeleteSitesWithMeasurements, repo)
        {
        }
    }
}
