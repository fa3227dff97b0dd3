/*
 * Provides an OxyPlot mouse tracker that, while a mouse gesture is held, shows the values of every
 * DateValue-backed series at the pointer's time. Started stores the first visible series if it is
 * a DataPointSeries and calls Delta at once. Delta maps the pointer X to a time, finds the first
 * item at or after that time in the stored series, and collects each series' value at that same
 * index into a WpbTrackerHitResult. Values are matched by position in each list, not by date.
 * Completed clears the stored series and hides the tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using CommandCommunication.Model;

namespace VelvaNix.OxyPlotHelper
{
    /// <summary>
    /// Values holds one single-entry dictionary per series, mapping its title to its value,
    /// alongside the date and x-axis title for display.
    /// </summary>
    public class WpbTrackerHitResult : TrackerHitResult
    {
        public WpbTrackerHitResult(List<Dictionary<string, double>> values)
        {
            Values = values;
        }
        public List<Dictionary<string, double>> Values { get; set; }
        public string TimeTitle { get; set; }
        public DateTime Date { get; set; }
    }

    public class WpbTrackerManipulator : MouseManipulator
    {
        /// <summary>
        /// Set only in Started and cleared in Completed; while it is null, Delta just hides the
        /// tracker.
        /// </summary>
        DataPointSeries _currentSeries;
        public WpbTrackerManipulator(IPlotView plotView) : base(plotView) { }

        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            _currentSeries = null;
            PlotView.HideTracker();
            e.Handled = true;
        }

        public override void Delta(OxyMouseEventArgs e)
        {
            base.Delta(e);
            if (_currentSeries == null)
            {
                PlotView.HideTracker();
                e.Handled = true;
                return;
            }

            var plotModel = PlotView.ActualModel;
            if (plotModel != null)
            {
                // Outside the plot area nothing is updated; the tracker keeps whatever it last
                // showed.
                OxyRect rect = plotModel.PlotArea;
                if (rect.Contains(e.Position.X, e.Position.Y))
                {
                    var time = _currentSeries.InverseTransform(e.Position).X;
                    if (_currentSeries.ItemsSource is IEnumerable<DateValue> mvList)
                    {
                        // Takes the first item at or after the pointer time: with items at 10:00
                        // and 10:05 and the pointer at 10:02, the 10:05 item wins. Past the last
                        // item nothing is found and no tracker update happens.
                        var item = mvList.FirstOrDefault(d => DateTimeAxis.ToDouble(d.Date) >= time);
                        // An item whose date and value both convert to zero is treated as empty.
                        if (item != null && (DateTimeAxis.ToDouble(item.Date) != 0 || item.Value != 0))
                        {
                            var index = mvList.ToList().IndexOf(item);
                            if (index != -1)
                            {
                                // Series that are not a DataPointSeries are skipped.
                                var PlotSeries = plotModel.Series.OfType<DataPointSeries>().ToList();

                                var list = new List<Dictionary<string, double>>();

                                foreach (var serie in PlotSeries)
                                {
                                    if (serie.ItemsSource is IEnumerable<DateValue> DadexValue)
                                    {
                                        lock (this)
                                        {
                                            // Series shorter than the index are skipped, and NaN
                                            // values are dropped from the tracker.
                                            if (DadexValue.Count() != 0 && DadexValue.Count() > index)
                                            {
                                                var seriesValue = new Dictionary<string, double>
                                                {
                                                    [serie.Title ?? string.Empty] = DadexValue.ElementAt(index).Value
                                                };
                                                if (!double.IsNaN(seriesValue[serie.Title ?? string.Empty]))
                                                    list.Add(seriesValue);
                                                }
                                        }
                                    }
                                }

                                // Without an x axis on the manipulator, no tracker is shown.
                                if (XAxis != null)
                                {
                                    ScreenPoint point = XAxis.Transform(DateTimeAxis.ToDouble(item.Date),
                                        item.Value,
                                        _currentSeries.YAxis);

                                    // The tracker's x snaps to the item's date while its y follows
                                    // the pointer.
                                    point = new ScreenPoint(point.X, e.Position.Y);

                                    var result = new WpbTrackerHitResult(list)
                                    {
                                        Series = _currentSeries,
                                        DataPoint = new DataPoint(DateTimeAxis.ToDouble(item.Date), item.Value),
                                        Index = index,
                                        Item = item,
                                        Position = point,
                                        PlotModel = plotModel,
                                        Date = item.Date,
                                        TimeTitle = plotModel.DefaultXAxis.Title
                                    };

                                    PlotView.ShowTracker(result);
                                }
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);

            // Only the first visible series is considered; if it is not a DataPointSeries, no
            // tracker appears for this gesture.
            if (PlotView?.ActualModel?.Series.FirstOrDefault(s => s.IsVisible) is DataPointSeries series)
            {
                _currentSeries = series;

                // Calling Delta right away shows the tracker at the press point, before any mouse
                // move.
                Delta(e);
            }
        }
    }
}
