/*
 * Classifies measurements into three kinds, with Normal as the zero default.
 */
namespace VelvaNix.ViewModel.DataExchange
{
    public enum MeasureType
    {
        Normal,
        MultiMeasurement,
        SingleStart
    }
}
