/*
 * Gives measurement kinds fixed integer codes, which skip 6 and jump to 60.
 */
namespace VelvaNix.Helper
{
    public enum MeasId
    {
        MeasStop = 0,
        MeasComb = 1,
        MeasRing = 2,
        MeasDraft = 3,
        MeasExh = 4,
        Meas4Pa = 5,
        MeasZero = 7,
        MeasComb44 = 60,
    }
}
