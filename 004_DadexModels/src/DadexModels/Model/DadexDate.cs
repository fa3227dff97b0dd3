/*
 * A measurement date subtype whose only change is to report type ID 1 to its base class.
 */
using ClientModels.Models.Measurement;
using DatabaseClasses;

namespace DadexModels.Model
{
    public class DadexDate : MeasurementDate
    {
        public DadexDate(IBlobRepository repo) : base(repo)
        {
        }

        protected override int GetTypeID()
        {
            return 1;
        }
    }
}
