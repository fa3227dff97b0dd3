/*
 * Exposes a settable 32-bit Data value alongside five read-only unsigned integer properties.
 */
namespace SELROVIA.Tools.Interfaces
{
    public interface IMeasurementID32
    {
        uint Data { get; set; }
        uint DecimalPlaces { get; }
        uint Flag { get; }
        uint MeasurementID { get; }
        uint Reserved { get; }
        uint UnitID { get; }
    }
}
