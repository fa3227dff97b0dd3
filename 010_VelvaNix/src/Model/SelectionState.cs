/*
 * Holds three value levels, background, normal and highlighted, each with a single-plot and a
 * multi-plot constant. Each property picks one of the pair according to the ShowSeriesInOneGraph
 * setting.
 */
namespace VelvaNix.Model
{
    public struct SelectionState
    {
        #region Constants
        public const double BackgroundSinglePlot = 1.0;
        public const double BackgroundMultiPlot = 0.5;

        public const double NormalSinglePlot = 2.0;
        public const double NormalMultiPlot = 1.0;

        public const double HighlightedSinglePlot = 5;
        public const double HighlightedMultiPlot = 4;
        #endregion

        #region Properties
        /// <summary>
        /// Reads the setting on every access, so a change applies right away.
        /// </summary>
        public static double Background => AppSettingsModel.Instance.ShowSeriesInOneGraph ? BackgroundSinglePlot : BackgroundMultiPlot;

        public static double Normal => AppSettingsModel.Instance.ShowSeriesInOneGraph ? NormalSinglePlot : NormalMultiPlot;

        public static double Highlighted => AppSettingsModel.Instance.ShowSeriesInOneGraph ? HighlightedSinglePlot : HighlightedMultiPlot;
        #endregion
    }
}
