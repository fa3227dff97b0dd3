/*
 * Measurement date kind for the blob repository; it differs from its base only by reporting type
 * ID 100.
 */
namespace DadexModels.Model
{
    public class CymemexDadexDate : ClientModels.Models.Measurement.MeasurementDate
    {
        public CymemexDadexDate(DatabaseClasses.IBlobRepository repo) : base(repo)
        {
        }

        protected override int GetTypeID()
        {
            return 100;
        }
    }
}
