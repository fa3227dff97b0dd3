/*
 * Progress of a ring measurement: not measured, measuring, or measured.
 */
namespace CommandCommunication.SelectedControl
{
    public enum ERingMeasureStatus
    {
        eNotMeasured,
        eMeasuring,
        eMeasured
    }
}
