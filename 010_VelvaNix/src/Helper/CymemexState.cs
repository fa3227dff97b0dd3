using System.Diagnostics.Eventing.Reader;

namespace VelvaNix.Helper
{
    public enum CymemexState
    {
        /// <summary>
        /// None is 0, so it is the value of any unassigned CymemexState field.
        /// </summary>
        None,
        PcToInstrument,
        InstrumentToPc,
        SingleStart,
        InstrumentInfo
    }
}
