/*
 * Describes an item that pairs a MeasurementDate with info text, a fuel name, a blob repository
 * and selection, expansion and busy flags.
 */
using DatabaseClasses;

namespace ClientModels
{
    public interface IMeasurementDateContainer
    {
        MeasurementDate MeasurementDate { get; }
        string Info { get; }
        string FuelName { get; }
        IBlobRepository BlobRepo { get; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool IsBusy { get; }
    }
}
