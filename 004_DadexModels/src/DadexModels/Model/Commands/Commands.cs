/*
 * Numeric command codes, numbered 0x0001 to 0x000D without gaps. They cover counting and naming
 * sites, fetching measurements or their info, and deleting sites and measurements.
 */
namespace DadexModels.Model.Commands
{
    public enum Commands : uint
    {
        CountOfSites = 0x0001,

        NameOfSite = 0x0002,

        CountOfMeasurements = 0x0003,

        GetMeasurement = 0x0004,

        WriteSite = 0x0005,

        DeleteAllSites = 0x0006,

        DeleteAllMeasurements = 0x0007,

        DeleteSitesWithMeasurements = 0x0008,

        GetMeasurementInfo = 0x0009,

        GetMeasurementFromRef = 0x000A,

        NameOfSiteFromRef = 0x000B,

        GetMultiMeasurementInfo = 0x000C,

        GetMultiMeasurements = 0x000D
    }
}
