using Tools.Helper;

namespace DadexModels.Model
{
    /// <summary>
    /// Status
    /// </summary>
    public enum Status
    {
        [Display("Not connected")]
        NotToDeviceConnected,

        /// <summary>
        /// The text shows the action a button offers, not the state: Started shows "Stop", and
        /// Stopped shows "Start".
        /// </summary>
        [Display("Stop")]
        Started,

        [Display("Starting...")]
        Starting,

        [Display("Start")]
        Stopped,

        [Display("Stopping...")]
        Stopping,

        /// <summary>
        /// No device connected yet (010's LiveMeasurementContainer before ConnectToDevice).
        /// </summary>
        [Display("Not connected")]
        Unknown,

        /// <summary>
        /// A start was sent; logging begins when the device reports its program.
        /// </summary>
        [Display("Starting...")]
        Measuring,

        /// <summary>
        /// The Cymemex exchange has saved the measurements read from the device (token "CYMEMEX_EXTRAS").
        /// </summary>
        SaveDone
    }
}
