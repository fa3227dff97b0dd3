namespace DadexModels.Model.Commands
{
    /// <summary>
    /// Measure commands
    /// </summary>
    public enum Meas : int
    {
        /// <summary>
        /// Meas stop
        /// </summary>
        Stop = 0,

        /// <summary>
        /// Meas Ring
        /// </summary>
        Ring = 2,

        /// <summary>
        /// Meas Draft
        /// </summary>
        Draft = 3,

        /// <summary>
        /// Meas Zeroing
        /// </summary>
        Zeroing = 7
    }
}
