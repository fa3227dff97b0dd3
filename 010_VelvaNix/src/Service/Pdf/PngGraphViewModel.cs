/*
 * Renders selected measurement values as a graph into a uniquely named temporary PNG file for a
 * PDF. The constructor fixes the file path in a TempPDFs folder beside the database. WritePngFile
 * initialises the plot and blocks until that finishes, then resets and adds markers, shrinks axis
 * fonts and exports on the UI dispatcher. When asked, it also rotates the image by 270 degrees.
 * With the selected-section flag, the time and value axes follow the current zoom range if one is
 * set, else the full date range. Without it, they follow the data's own bounds. Time bounds are
 * also passed to Floor and Ceiling with a five-second step.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Database;
using VelvaNix.Extension;
using VelvaNix.Helper;
using VelvaNix.Model;
using VelvaNix.ViewModel;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;

namespace VelvaNix.Service.Pdf
{
    public class PngGraphViewModel : BaseGraphViewModel
    {
        /// <summary>
        /// Chooses whether axes follow the user's selected range or the full data extent.
        /// </summary>
        private bool _useSelectedGraphSection = false;

        public PngGraphViewModel(bool useSelectedGraphSection = false)
        {
            _useSelectedGraphSection = useSelectedGraphSection;
            // The path is fixed per instance, so every WritePngFile call on it overwrites the same
            // file.
            PngFileName = GetTempPngFileName();
        }

        protected override bool UseMaxTimeInterval => true;

        public string PngFileName { get; set; }

        /// <summary>
        /// The plot is borderless and has no legend, for compact embedding in a document.
        /// </summary>
        protected override PlotModel CreateModel(bool isLive)
        {
            var pModel = new PlotModel
            {
                PlotAreaBorderThickness = new OxyThickness(0),
                PlotMargins = DefaultPlotMargins,
                IsLegendVisible = false
            };
            return pModel;
        }

        private static string GetTempPngFileName()
        {
            // Combine with one argument returns that path unchanged; CreateDirectory does nothing
            // if the folder already exists.
            string path = Path.Combine(SQLDBGeneric.GetDatabasePath());
            path = Path.Combine(path, "TempPDFs");
            _ = Directory.CreateDirectory(path);

            // A new GUID per instance keeps concurrent exports from sharing a file.
            var filename = Guid.NewGuid();
            path = Path.Combine(path, string.Format("{0}.png", filename));
            return path;
        }

        public void WritePngFile(SelectedValues selectedValues, int height = 400, bool rotate = false)
        {
            SelectedValues = selectedValues;

            // Blocks the caller until the plot, series and axes exist, because the marker and font
            // steps below read Model.
            Task.WaitAll(OnInitPlotAsync(selectedValues));
            MarkerHelper.ResetMarkerAnnotations(Model);

            MarkerHelper.AddMarker2PDF(SelectedValues, (ClientModels.Interfaces.IMeasurementDateContainer)selectedValues.Container, Model);

            // Axes are changed under the model's sync root, the same lock used when series are
            // added.
            lock (Model.SyncRoot)
            {
                Model.Axes.ToList().ForEach(axis => axis.FontSize = 8);
            }

            // Sizes for the default height 400: unrotated 600×524 (400×1.31), rotated 830×580
            // (400×1.45), at 96 dpi.
            var exporter = new PngExporter { Width = rotate ? 830 : 600, Height = rotate ? (int)(height * 1.45) : (int)(height * 1.31), Resolution = 96 };
            // The OxyPlot.Wpf exporter renders through WPF, so export and rotation run on the UI
            // thread.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                using (var fileStream = File.Create(PngFileName))
                {
                    exporter.Export(Model, fileStream);
                }
                if (rotate)
                {
                    Image image;
                    // Image.FromFile keeps the file locked until disposed, so the image is copied
                    // into a Bitmap before saving over the same path.
                    using (var original = Image.FromFile(PngFileName))
                    {
                        image = new Bitmap(original);
                    }
                    using (image)
                    {
                        // Turns the wide 830×580 render into an upright 580×830 page image.
                        image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        image.Save(PngFileName);
                    }
                }
            });
        }

        /// <summary>
        /// NaN leaves left, top and bottom margins to automatic sizing; only the right margin is
        /// fixed at 8.
        /// </summary>
        protected override OxyThickness DefaultPlotMargins => new OxyThickness(double.NaN, double.NaN, 8, double.NaN);

        /// <summary>
        /// With the flag set, the passed times are ignored: a zoom range wins if either bound is
        /// non-default, otherwise the full date range is used.
        /// </summary>
        protected override void SetDateTimeMinMax(DateTime maxTime, DateTime minTime)
        {
            if (_useSelectedGraphSection)
            {
                if (CurrentRangeMaximum != default || CurrentRangeMinimum != default)
                {
                    base.SetDateTimeMinMax(CurrentRangeMaximum, CurrentRangeMinimum);
                }
                else
                {
                    base.SetDateTimeMinMax(CurrentDateMaximum, CurrentDateMinimum);
                }
            }
            else
            {
                base.SetDateTimeMinMax(maxTime, minTime);
            }

        }

        protected override Task SetYAxisScale()
        {
            return Task.Run(() =>
            {
                try
                {
                    foreach (var valueModelPlusPlot in SelectedValueModels)
                    {
                        // Digits 2 gives 2.4 / 100 = 0.024; this step is handed to GetDelta along
                        // with the bounds.
                        var number10 = 2.4 / Math.Pow(10, valueModelPlusPlot.ValueModel.Digits);

                        if (_useSelectedGraphSection)
                        {
                            DateTime timeMax = CurrentDateMaximum, timeMin = CurrentDateMinimum;
                            if (CurrentRangeMaximum != default || CurrentRangeMinimum != default)
                            {
                                timeMax = CurrentRangeMaximum;
                                timeMin = CurrentRangeMinimum;
                            }

                            // If no value lies in the window, Min throws, and the catch below ends
                            // the loop for this and any later value models.
                            var valueList = valueModelPlusPlot.ValueModel.GetValueList.Where(c => c.Date >= timeMin && c.Date <= timeMax);

                            // Enumerable.Min and Max on doubles return NaN when any value is NaN,
                            // so then the fallback range of -1 to 1 is used.
                            var minimum = !double.IsNaN(valueList.Min(value => value.Value)) ? valueList.Min(value => value.Value) : -1d;
                            var maximum = !double.IsNaN(valueList.Max(value => value.Value)) ? valueList.Max(value => value.Value) : 1d;

                            var delta = GetDelta(valueModelPlusPlot, number10, ref minimum, ref maximum);

                            SetMinMaxForValueModelPlusPlot(valueModelPlusPlot, maximum, minimum, delta);
                        }
                        else
                        {
                            // Uses the model's own stored extremes, again falling back to -1 and 1
                            // when they are NaN.
                            double minimum = !double.IsNaN(valueModelPlusPlot.ValueModel.MinValue) ? valueModelPlusPlot.ValueModel.MinValue : -1d;
                            double maximum = !double.IsNaN(valueModelPlusPlot.ValueModel.MaxValue) ? valueModelPlusPlot.ValueModel.MaxValue : 1d;

                            var delta = GetDelta(valueModelPlusPlot, number10, ref minimum, ref maximum);

                            SetMinMaxForValueModelPlusPlot(valueModelPlusPlot, maximum, minimum, delta);
                        }
                    }
                }
                catch (Exception) { }
            });
        }

        protected override void AddMeasurementValueToPlot(ValueModelPlusPlot valueModelPlusPlot, int plotCount, OxyColor plotColor, bool useOnePlot = false)
        {
            try
            {
                // Axis keys are one-based: plotCount 0 gives "y1".
                var key = $"y{plotCount + 1}";
                CreateSeriesAndAxes(valueModelPlusPlot, plotCount, key, plotColor, useOnePlot);

                // Axis and series are added under the sync root so rendering never sees an axis
                // without its series.
                lock (Model.SyncRoot)
                {
                    Model.Axes.Add(valueModelPlusPlot.Axis);
                    foreach (var lineSeries in valueModelPlusPlot.Series)
                    {
                        Model.Series?.Add(lineSeries);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Passes a five-second step to Floor on the first date so the axis starts on that grid.
        /// </summary>
        protected override DateTime FirstDate(IMeasureValue valueModel) => base.FirstDate(valueModel).Floor(TimeSpan.FromSeconds(5));

        /// <summary>
        /// The last date is passed to Ceiling with the same five-second step.
        /// </summary>
        protected override DateTime LastDate(IMeasureValue valueModel) => base.LastDate(valueModel).Ceiling(TimeSpan.FromSeconds(5));

        protected override DateTime DiffDate(DateTime date, TimeSpan timeSpan) => base.DiffDate(date, timeSpan).Ceiling(TimeSpan.FromSeconds(5));
    }
}
