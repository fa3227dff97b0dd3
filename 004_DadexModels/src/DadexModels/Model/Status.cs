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
        Stopping 
    }
}
