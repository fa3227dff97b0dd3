/*
 * Describes one measurement date as the UI shows it: info and fuel texts, the date object, its
 * blob repository, and selection, expansion and busy flags.
 */
using ClientModels.Models.Measurement;
using DatabaseClasses;

namespace ClientModels.Interfaces
{
    public interface IMeasurementDateContainer
    {
        string Info { get; }
        string FuelName { get; }
        MeasurementDate MeasurementDate { get; }
        IBlobRepository BlobRepo { get; }
        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool IsBusy { get; }
    }
}
