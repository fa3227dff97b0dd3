/*
 * Draws selected measurement values as an OxyPlot chart. There is one date-time X axis keyed "x1"
 * and one linear Y axis per value, either stacked in separate vertical bands or overlaid in a
 * single graph. OnInitPlotAsync is the entry point: it detects live sources, makes sure the saved
 * colours cover every value and wraps each value in a ValueModelPlusPlot. It then rebuilds axes,
 * series and annotations, sets the time window and Y scales, and reapplies the saved axis style.
 * Each change of the time axis comes back through OnDateAxisChanged, which rescales Y, thins the
 * plotted points and updates the paused and manual-span state. Edits to axes, series and
 * annotations are made under the PlotModel's SyncRoot, and colour, legend and axis-style choices
 * persist in application settings.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using ClientModels.Interfaces;
using ClientModels.Models;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Extension;
using VelvaNix.Helper;
using VelvaNix.Interface;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.ViewModel.SubViewModel;
using SELROVIA.DADEx.Interface;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MQTTnet;
using VelvaNix.Database;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Base graph view model; subclasses can override model creation, the date-window and Y-scale
    /// steps, the first/last/diff date hooks and UseMaxTimeInterval.
    /// </summary>
    public class BaseGraphViewModel : SelectableViewModel
    {
        #region fields and properties

        /// <summary>
        /// Passed to the date axis as IntervalLength, the approximate screen length of one major
        /// interval.
        /// </summary>
        private readonly int _dateTimeIntervallLenght = 121;
        private bool _isLive;
        private bool _isPaused;
        private PlotModel _model;
        private bool _firstValueIsFixed;
        /// <summary>
        /// Zero means the window starts at the first value; ManualGraphSpan's getter may snap this
        /// back to the default length.
        /// </summary>
        private TimeSpan _manualGraphSpan = AppSettingsModel.Instance.DefaultTimeAxisLength;
        /// <summary>
        /// The most recent mouse-down on the plot; commands mark it handled, and SetCursorCommand
        /// reuses its position to start a range.
        /// </summary>
        private OxyMouseDownEventArgs _eventArgs;
        private SelectedValues _selectedValues;
        /// <summary>
        /// Gap between stacked plot bands, as a fraction of the total plot height.
        /// </summary>
        private const double _plotOffset = 0.05;
        /// <summary>
        /// Height of each band as a fraction of the plot, recomputed by
        /// AddSelectedMeasurementValuesToPlot before any axis is positioned.
        /// </summary>
        private double _plotHeight;
        private ValueModelPlusPlot _selectedValueModel;
        private RelayCommand _toggleLegendPositionCommand;

        /// <summary>
        /// -1 means no manual time span, a positive value is the manual span in seconds, and -2 is
        /// set only while ManualGraphSpan's setter is running.
        /// </summary>
        protected int ManualTimeZoom { get; set; } = -1;

        public bool IsLive
        {
            get => _isLive;
            private set => Set(ref _isLive, value);
        }
        public bool IsPaused
        {
            get => _isPaused;
            set => Set(ref _isPaused, value);
        }

        /// <summary>
        /// When true, SetDateTimeMaxAndMin shows the whole data range instead of cutting it to the
        /// default axis length.
        /// </summary>
        protected virtual bool UseMaxTimeInterval => false;

        public PlotModel Model
        {
            get => _model;
            protected set => Set(ref _model, value);
        }

        public bool FirstValueIsFixed
        {
            get => _firstValueIsFixed;
            set
            {
                // Only a real change touches the span: fixing the first value sets the span to
                // zero, which also sets ManualTimeZoom to -1, and unfixing restores the default
                // length.
                if (Set(ref _firstValueIsFixed, value))
                {
                    ManualGraphSpan = _firstValueIsFixed ?  TimeSpan.Zero : AppSettingsModel.Instance.DefaultTimeAxisLength;
                }
            }
        }

        /// <summary>
        /// Builds a chart with the saved legend visibility and position and NaN margins, so OxyPlot
        /// sizes most margins itself. It also hooks mouse-down and key-down handlers.
        /// </summary>
        protected virtual PlotModel CreateModel(bool isLive)
        {
            var model = new PlotModel
            {
                PlotAreaBorderThickness = new OxyThickness(0),
                PlotMargins = DefaultPlotMargins,
                IsLegendVisible = Properties.Settings.Default.IsLegendVisible,
            };
            model.Legends.Add(new Legend
            {
                LegendPosition = (LegendPosition)Properties.Settings.Default.LegendPosition,
                LegendBorder = OxyColors.Black,
                LegendBorderThickness = 1
            });

            // Marks the axis style as unknown until OnInitPlotAsync applies the saved one through
            // SetAxisVisbility.
            _axisVisibilty = AxisVisibilty.Invalid;

            model.MouseDown += OnMouseDown;
            // The lambda reads SelectedValues and SelectedValueModels when a key is pressed, not
            // when the model is built; only isLive is fixed at creation.
            model.KeyDown += (sender, e) =>
                MarkerHelper.OnKeyDownPlotModel(sender, e, model, SelectedValues.Container as IMeasurementDateContainer, this, SelectedValueModels, isLive);
            return model;
        }
        /// <summary>
        /// NaN lets OxyPlot size the left, top and bottom margins itself; only the right margin is
        /// fixed at 15.
        /// </summary>
        protected virtual OxyThickness DefaultPlotMargins => new OxyThickness(double.NaN, double.NaN, 15, double.NaN);
        #endregion

        /// <summary>
        /// Keeps the event, then passes it to the view's controller so OxyPlot's default pan, zoom
        /// and tracker handling runs, and redraws. The event is handled if the controller reports
        /// so, and it is false when there is no view.
        /// </summary>
        private void OnMouseDown(object sender, OxyMouseDownEventArgs e)
        {
            _eventArgs = e;
            try
            {
                // The controller raises the model's MouseDown again, so this handler is detached
                // for the call to avoid re-entering itself, and is attached again afterwards.
                Model.MouseDown -= OnMouseDown;
                e.Handled = Model?.PlotView?.ActualController.HandleMouseDown(Model?.PlotView, e) ?? false;
                RefreshModel(true);
                Model.MouseDown += OnMouseDown;
            }
            catch (Exception)
            {
                // Any exception during forwarding marks the click as handled.
                e.Handled = true;
            }
        }

        /// <summary>
        /// While live and not paused, or when forceReset is set, the axes are reset to auto range
        /// so the newest data scrolls into view; otherwise the current zoom is kept and only a
        /// redraw happens.
        /// </summary>
        private void RefreshModel(bool updateData = true, bool forceReset = false)
        {
            if ((!IsPaused && IsLive) | forceReset)
                ResetAndInvalidateModel(updateData);
            else
                InvalidateModel(updateData);
        }
        /// <summary>
        /// ResetAllAxes discards the user's pan and zoom before the redraw.
        /// </summary>
        protected void ResetAndInvalidateModel(bool updateData = true)
        {
            if (Model is not { } model) return;
            lock (model.SyncRoot)
            {
                Model?.ResetAllAxes();
                InvalidateModel(updateData);
            }
        }
        /// <summary>
        /// Invalidates both the view and the model; updateData false redraws from the cached points
        /// without reading the ItemsSource again.
        /// </summary>
        protected void InvalidateModel(bool updateData = true)
        {
            if (Model is not { } model) return;
            lock (model.SyncRoot)
            {
                Model?.PlotView?.InvalidatePlot(updateData);
                Model?.InvalidatePlot(updateData);
            }
        }

        public SelectedValues SelectedValues
        {
            get => _selectedValues;
            set => Set(ref _selectedValues, value);
        }

        /// <summary>
        /// Static, so it is shared by every graph instance; it serialises the rebuild in
        /// ToggleSingleChartMutipleCharts.
        /// </summary>
        private static object _locker = new object();

        /// <summary>
        /// Rebuilds the whole plot on a pool thread from the given selection; nothing happens when
        /// the selection or its collection is null. The existing PlotModel is reused, and only the
        /// first call or a call after ResetModel creates a new one.
        /// </summary>
        protected virtual Task OnInitPlotAsync(SelectedValues selectedValues) => Task.Run(() =>
        {
            {
                SelectedValues = selectedValues;
                if (SelectedValues is { Collection: { } })
                {
                    // Live mode is chosen purely by the container's type, from three live device
                    // types.
                    IsLive = (SelectedValues.Container is LiveMeasurementContainer or SELROVIA.Modbus.Devices.BaseLiveModbusDevice) ||
                        (SelectedValues.Container is MqttCommunication.Devices.LiveMqttDevice);
                    IsPaused = false;
                    // A snapshot list, so the count and order stay fixed while colours and
                    // wrappers are built.
                    var collection = SelectedValues.Collection.ToList();
                    int collectionCount = collection.Count;
                    
                    if (Model is null)
                        Model = CreateModel(IsLive);

                    if (Properties.Settings.Default.Argbs is null)
                    {
                        // With no saved colours, a Jet palette of count + 4 colours is generated
                        // and stored; for example, 3 values give 7 colours and a single value
                        // gives 2.
                        Model.DefaultColors = OxyPalettes.Jet(collectionCount > 1 ? collectionCount + 4 : 2).Colors;
                        Properties.Settings.Default.Argbs = Model.DefaultColors.ToArgbs();
                        Properties.Settings.Default.Save();
                    }
                    else if (Properties.Settings.Default.Argbs?.Length < collectionCount)
                    {
                        // If the saved palette is shorter than the value count, Jet colours are
                        // appended; for example, 5 saved colours and 8 values give dif 3, so 5
                        // more colours are added, 10 in all.
                        var colors = Properties.Settings.Default.Argbs.ToOxyColors();
                        var dif = collectionCount - colors.Count;
                        colors.AddRange(OxyPalettes.Jet(dif > 1 ? dif + 2 : 2).Colors);
                        Properties.Settings.Default.Argbs = colors.ToArgbs();
                        Properties.Settings.Default.Save();
                    }
                    SelectedValueModels = GetSelectedValueModels(collection);
                    
                    // The order matters: the old content goes first, then the date axis keyed "x1"
                    // that every series refers to, then the per-value axes and series, then the
                    // time window, which needs both SelectedValueModels and the date axis.
                    ClearAxesAndSeries();
                    AddTimeAxis();
                    AddSelectedMeasurementValuesToPlot(SelectedValueModels.ToList());
                    RaisePropertyChanged(nameof(SelectedValueModels));
                    SetDateTimeMaxAndMin();
                    // Blocks until the Y scales are set, so markers and the final redraw see the
                    // scaled axes.
                    Task.WaitAll(new Task[] { SetYAxisScale() });
                    try
                    {
                        // Markers are loaded onto the model from the database; a failure is
                        // ignored and the plot stays without markers.
                        MarkerHelper.ReadMarkerFromDatabase(SelectedValues?.Container as IMeasurementDateContainer, Model, SelectedValueModels);
                        
                    }
                    catch (Exception)
                    {
                        // No Marker in database
                    }
                    // The per-value axes were just recreated with defaults, so the saved axis
                    // style is applied again here.
                    SetAxisVisbility((AxisVisibilty)Properties.Settings.Default.AxisVisibilty);

                    InvalidateModel();
                    
                }
            }
        });
        /// <summary>
        /// Creates one ValueModelPlusPlot per value in parallel. Each task writes only its own
        /// index, so the result keeps the input order, and a null input gives null. Each wrapper
        /// gets OnRangeChanged and a callback that replays a Reset axis change, which rescales Y
        /// and unpauses.
        /// </summary>
        protected List<ValueModelPlusPlot> GetSelectedValueModels(List<IMeasureValue> collection)
        {
            if (collection is { })
            {
                var selectedValuesModel = new ValueModelPlusPlot[collection.Count];
                return Parallel.ForEach(collection, (valueModel, loop, index) =>
                {
                    selectedValuesModel[index] =
                        new ValueModelPlusPlot(Model, valueModel, () => OnDateAxisChanged(null, new AxisChangedEventArgs(AxisChangeTypes.Reset, 0, 0))) { RangeChanged = OnRangeChanged };
                }).IsCompleted ? selectedValuesModel.ToList() : null;
            }
            else
                return null;
        }
        /// <summary>
        /// Applies a style by choosing a template axis and a tier distance: Normal uses 4, Narrow
        /// uses 2 and Hidden uses -40. Invalid and any other value fall through to Normal.
        /// </summary>
        protected void SetAxisVisbility(AxisVisibilty axisVisibilty)
        {
            LinearAxis defaultAxis;

            int axisTierDistance = 4;

            switch (axisVisibilty)
            {
                case AxisVisibilty.Narrow:
                    {
                        _axisVisibilty = AxisVisibilty.Narrow;
                        defaultAxis = GetDefaultNarrowAxis();

                        axisTierDistance = 2;
                        break;
                    }
                case AxisVisibilty.Hidden:
                    {
                        _axisVisibilty = AxisVisibilty.Hidden;
                        defaultAxis = GetDefaultHiddenAxis();

                        axisTierDistance = -40;
                        break;
                    }
                case AxisVisibilty.Normal:
                default:
                    {
                        _axisVisibilty = AxisVisibilty.Normal;
                        defaultAxis = GetDefaultAxis();
                        break;
                    }
            }
            SetAxis(defaultAxis, axisTierDistance);
        }

        /// <summary>
        /// Set only by SetLiveGraphSpan, from the current width of the date axis.
        /// </summary>
        public TimeSpan LiveTimeSpan { get; private set; }

        public TimeSpan ManualGraphSpan
        {
            get
            {
                // With no manual zoom, any non-zero span snaps back to the current default length,
                // so a changed default takes effect; zero is kept, because it means the window
                // starts at the first value.
                if (ManualTimeZoom == -1 && _manualGraphSpan != TimeSpan.Zero)
                {
                    _manualGraphSpan = AppSettingsModel.Instance.DefaultTimeAxisLength;
                }
                return _manualGraphSpan;
            }
            set
            {
                int oldManualTimezoom = ManualTimeZoom;
                // While Set raises PropertyChanged, -2 stops the getter above from overwriting the
                // new value with the default.
                ManualTimeZoom = -2;
                if (Set(ref _manualGraphSpan, value))
                {
                    // A positive span becomes seconds, for example 5 minutes gives 300, and zero
                    // gives -1. An unchanged value restores the previous zoom state below.
                    ManualTimeZoom = _manualGraphSpan.TotalSeconds > 0 ? (int)_manualGraphSpan.TotalSeconds : -1;
                }
                else
                {
                    ManualTimeZoom = oldManualTimezoom;
                }
            }

        }
        public List<ValueModelPlusPlot> SelectedValueModels { get; protected set; }
        public ValueModelPlusPlot SelectedValueModel
        {
            get => _selectedValueModel;
            set
            {
                // Runs before Set, even when the value is unchanged; the old wrapper is unselected
                // and the new one selected, and only a real change redraws.
                UpdateStrokeThickness(_selectedValueModel, value);
                if (Set(ref _selectedValueModel, value))
                {
                    InvalidateModel(false);
                }
            }
        }
        /// <summary>
        /// Wired into every wrapper's RangeChanged, and stores the range in static properties
        /// shared by all graph instances.
        /// </summary>
        public void OnRangeChanged(DateTime min, DateTime max)
        {
            CurrentRangeMinimum = min;
            CurrentRangeMaximum = max;
        }
        #region commands and logic

        /// <summary>
        /// Unselects the old wrapper and selects the new one; nothing happens without a model, or
        /// for a wrapper whose series are not built yet.
        /// </summary>
        private void UpdateStrokeThickness(ValueModelPlusPlot oldModel, ValueModelPlusPlot newModel)
        {
            if (Model is { })
            {
                if (oldModel is { } && (oldModel.Series is { }))
                    oldModel.UnSelectModel(false);
                if (newModel is { } && (newModel.Series is { }))
                    newModel.SelectModel(); ;
            }
        }
        /// <summary>
        /// Static, so they are shared by all instances; SetYAxisScale writes the time window it
        /// last scaled against.
        /// </summary>
        public static DateTime CurrentDateMinimum { get; private set; }
        public static DateTime CurrentDateMaximum { get; private set; }
        public static DateTime CurrentRangeMinimum { get; private set; }
        public static DateTime CurrentRangeMaximum { get; private set; }

        /// <summary>
        /// Unregisters this instance from the messenger before the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            MessengerInstance.Unregister(this);
            base.Cleanup();
        }

        /// <summary>
        /// Drops the model and selection, so the next OnInitPlotAsync creates a fresh PlotModel;
        /// ManualTimeZoom returns to -1.
        /// </summary>
        protected void ResetModel()
        {
            Model = null;
            SelectedValues = null;
            SelectedValueModels = null;
            ManualTimeZoom = -1;
            RaisePropertyChanged(nameof(SelectedValueModels));
        }
        /// <summary>
        /// Empties axes, series and annotations and clears the subtitle under the model lock, while
        /// keeping the PlotModel and its legend and handlers.
        /// </summary>
        protected void ClearAxesAndSeries()
        {
            if (Model is { } model)
            {
                lock (model.SyncRoot)
                {
                    if (Model is { })
                    {
                        Model?.Axes.Clear();
                        Model?.Series.Clear();
                        Model?.Annotations.Clear();
                        Model.Subtitle = string.Empty;
                    }
                }
            }
        }
        /// <summary>
        /// Builds one value's Y axis, its two series and seven annotations, then adds them to the
        /// model under its lock. The axis key is "y" plus plotCount + 1, so plotCount 0 gives "y1".
        /// An exception anywhere leaves this value off the plot without reporting it.
        /// </summary>
        protected virtual void AddMeasurementValueToPlot(ValueModelPlusPlot valueModelPlusPlot, int plotCount, OxyColor plotColor, bool useOnePlot = false)
        {
            try
            { 
                var yAxisKey = $"y{plotCount + 1}";
                CreateSeriesAndAxes(valueModelPlusPlot, plotCount, yAxisKey, plotColor, useOnePlot);
                CreateAnnotations(valueModelPlusPlot, plotCount, yAxisKey);

                lock (Model.SyncRoot)
                {
                    Model.Axes.Add(valueModelPlusPlot.Axis);
                    foreach (var lineSeries in valueModelPlusPlot.Series)
                    {
                        Model.Series?.Add(lineSeries);
                    }

                    Model.Annotations.Add(valueModelPlusPlot.Range);
                    Model.Annotations.Add(valueModelPlusPlot.StartLine);
                    Model.Annotations.Add(valueModelPlusPlot.EndLine);
                    Model.Annotations.Add(valueModelPlusPlot.MinLine);
                    Model.Annotations.Add(valueModelPlusPlot.MaxLine);
                    Model.Annotations.Add(valueModelPlusPlot.AverageLine);
                    Model.Annotations.Add(valueModelPlusPlot.TextAnnotation);
                }
            }
            catch(Exception) 
            { 
                
            }
        }
        /// <summary>
        /// Series[0] draws raw values and carries plotCount as Tag, and Series[1] draws dashed
        /// averages, visible only when average points are available. The Y axis has panning and
        /// zooming disabled and is placed in its own band. Example with 3 separate values: height
        /// 0.3 and offset 0.05 give bands 0–0.3, 0.35–0.65 and 0.7–1.0. In one graph every axis
        /// spans 0–1, and PositionTier = plotCount sets them side by side.
        /// </summary>
        protected void CreateSeriesAndAxes(ValueModelPlusPlot valueModelPlusPlot, int plotCount, string yAxisKey, OxyColor plotColor, bool useOnePlot)
        {
            // Decides whether the average series starts visible.
            bool useAvg = SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable;
            double startAxisPosition = useOnePlot ? 0 : plotCount * (_plotHeight + _plotOffset);
            double endAxisPosition = useOnePlot ? 1 : startAxisPosition + _plotHeight;

            valueModelPlusPlot.Series = new List<LineSeries>
            {
                new LineSeries
                {
                    // The tracker shows {1}/{2} for the X axis title and value, and {3}/{4} for
                    // the Y axis title and the value to four decimals.
                    Title = "Live:\t" + valueModelPlusPlot.ValueModel.Name + ", " + valueModelPlusPlot.ValueModel.Unit,
                    StrokeThickness = SelectionState.Normal,
                    MarkerSize = 3,
                    Color = plotColor,
                    ItemsSource = valueModelPlusPlot.ValueModel.GetValueList,
                    DataFieldX = "Date",
                    DataFieldY = "Value",
                    XAxisKey = "x1",
                    YAxisKey = yAxisKey,
                    Tag = plotCount,
                    TrackerFormatString = "{1}: {2}" + Environment.NewLine + "{3}: {4:0.####}",
                },
                new LineSeries
                {
                    Title = "Avg:\t" + valueModelPlusPlot.ValueModel.Name + ", " + valueModelPlusPlot.ValueModel.Unit,
                    StrokeThickness = SelectionState.Background,
                    MarkerSize = 1,
                    Color = plotColor,
                    ItemsSource = valueModelPlusPlot.ValueModel.GetAverageList,
                    DataFieldX = "Date",
                    DataFieldY = "Value",
                    XAxisKey = "x1",
                    YAxisKey = yAxisKey,
                    LineStyle = LineStyle.DashDashDotDot,
                    TrackerFormatString = "{1}: {2}" + Environment.NewLine + "{3}: {4:0.####}",
                    IsVisible = useAvg
                }
            };

            valueModelPlusPlot.Axis = new LinearAxis
            {
                Title = valueModelPlusPlot.ValueModel.Name,
                Unit = valueModelPlusPlot.ValueModel.Unit,
                TitleColor = plotColor,
                StartPosition = startAxisPosition,
                EndPosition = endAxisPosition,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Key = yAxisKey,
                AxislineStyle = LineStyle.Solid,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                AxisTitleDistance = 8,
                PositionTier = useOnePlot ? plotCount : 0,
            };
        }
        /// <summary>
        /// Requires SelectedValueModels to be set already, because its count decides the shading.
        /// The range rectangle starts with zero width, and the start and end lines start with zero
        /// thickness. Min and max lines are dark red and labelled on the left, the average line is
        /// black and labelled on the right, and the text annotation sits above the series.
        /// </summary>
        protected void CreateAnnotations(ValueModelPlusPlot valueModelPlusPlot, int plotCount, string yAxisKey)
        {
            // In one-graph mode only the value with the highest plotCount gets the shaded range,
            // so overlaid ranges do not darken each other; for example, with 3 values plotCount 2
            // is shaded and 0 and 1 are transparent.
            var areaColor = AppSettingsModel.Instance.ShowSeriesInOneGraph && plotCount < SelectedValueModels.Count - 1
                ? OxyColors.Transparent
                : OxyColor.FromAColor(120, OxyColors.SkyBlue);
            valueModelPlusPlot.TotalCount = SelectedValueModels.Count;

            valueModelPlusPlot.Range = new RectangleAnnotation()
            {

                Fill = areaColor,
                MinimumX = 0,
                MaximumX = 0,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                Tag = plotCount,
            };

            // Dragging on the raw series draws this value's range.
            valueModelPlusPlot.Series[0].MouseDown += valueModelPlusPlot.RangeMouseDown;
            valueModelPlusPlot.Series[0].MouseMove += valueModelPlusPlot.RangeMouseMove;
            valueModelPlusPlot.Series[0].MouseUp += valueModelPlusPlot.RangeMouseUp;

            valueModelPlusPlot.StartLine = new LineAnnotation()
            {
                Color = OxyColor.FromAColor(255, OxyColors.Red),
                Type = LineAnnotationType.Vertical,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                StrokeThickness = 0,
                ToolTip = "Click to move",
            };

            // The start and end lines have their own handlers so they can be dragged to move the
            // range edges.
            valueModelPlusPlot.StartLine.MouseDown += valueModelPlusPlot.StartLineMouseDown;
            valueModelPlusPlot.StartLine.MouseMove += valueModelPlusPlot.StartLineMouseMove;
            valueModelPlusPlot.StartLine.MouseUp += valueModelPlusPlot.StartLineMouseUp;

            valueModelPlusPlot.EndLine = new LineAnnotation()
            {
                Color = OxyColor.FromAColor(255, OxyColors.Red),
                Type = LineAnnotationType.Vertical,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                StrokeThickness = 0,
                ToolTip = "Click to move",
            };

            valueModelPlusPlot.EndLine.MouseDown += valueModelPlusPlot.EndLineMouseDown;
            valueModelPlusPlot.EndLine.MouseMove += valueModelPlusPlot.EndLineMouseMove;
            valueModelPlusPlot.EndLine.MouseUp += valueModelPlusPlot.EndLineMouseUp;

            valueModelPlusPlot.MinLine = new LineAnnotation()
            {
                Color = OxyColor.FromAColor(255, OxyColors.DarkRed),
                Type = LineAnnotationType.Horizontal,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                LineStyle = LineStyle.Dot,
                TextColor = OxyColors.DarkRed,
                TextHorizontalAlignment = HorizontalAlignment.Left
            };

            valueModelPlusPlot.MaxLine = new LineAnnotation()
            {
                Color = OxyColor.FromAColor(255, OxyColors.DarkRed),
                Type = LineAnnotationType.Horizontal,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                LineStyle = LineStyle.Dot,
                TextColor = OxyColors.DarkRed,
                TextHorizontalAlignment = HorizontalAlignment.Left
            };

            valueModelPlusPlot.AverageLine = new LineAnnotation()
            {
                Color = OxyColor.FromAColor(255, OxyColors.Black),
                Type = LineAnnotationType.Horizontal,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                LineStyle = LineStyle.Dot,
                TextColor = OxyColors.Black,
                TextHorizontalAlignment = HorizontalAlignment.Right
            };

            valueModelPlusPlot.TextAnnotation = new TextAnnotation()
            {
                Background = OxyColors.WhiteSmoke,
                Stroke = OxyColors.Black,
                StrokeThickness = 0,
                XAxisKey = "x1",
                YAxisKey = yAxisKey,
                Layer = AnnotationLayer.AboveSeries,
                Tag = plotCount
            };


        }

        /// <summary>
        /// Lays out all values. count is 1 in one-graph mode, otherwise the number of values, and
        /// each band height is (1 − 0.05·(count−1)) / count. Each value is added, then every
        /// value's series and lines are cross-wired to every other value's handlers, so a drag in
        /// any graph moves the ranges in all of them.
        /// </summary>
        protected void AddSelectedMeasurementValuesToPlot(List<ValueModelPlusPlot> modelPlusPlots)
        {
            if (modelPlusPlots?.Count > 0)
            {
                var count = AppSettingsModel.Instance.ShowSeriesInOneGraph ? 1 : (modelPlusPlots?.Count).Value;
                var plotOffset = _plotOffset * (count - 1);
                _plotHeight = (1 - plotOffset ) / count;

                lock (modelPlusPlots)
                {
                    // One enumerator is shared across the loop, so palette colours are used in
                    // order and are not reused.
                    var defaultColors = Model.DefaultColors.GetEnumerator();

                        for (int i = 0; i < modelPlusPlots?.Count; i++)
                        {
                            // plotCount runs backwards, so the first list item gets n − 1, the
                            // highest band, which is the top one because vertical positions grow
                            // upward; it also uses saved colour n − 1.
                            var o = modelPlusPlots.Count - (i + 1);
                            var color = GetOxyColor(defaultColors, o);
                            AddMeasurementValueToPlot(modelPlusPlots[i], o, color, AppSettingsModel.Instance.ShowSeriesInOneGraph);
                        }

                        // For n values this adds n·(n−1) handler sets on top of each value's own
                        // handlers from CreateAnnotations.
                        for (int o = 0; o < modelPlusPlots?.Count; o++)
                        {
                            for (int p = 0; p < modelPlusPlots?.Count; p++)
                            {
                                if (o != p)
                                {
                                    if (modelPlusPlots[o].Series is { })
                                    {
                                        modelPlusPlots[o].Series[0].MouseDown += modelPlusPlots[p].RangeMouseDown;
                                        modelPlusPlots[o].Series[0].MouseMove += modelPlusPlots[p].RangeMouseMove;
                                        modelPlusPlots[o].Series[0].MouseUp += modelPlusPlots[p].RangeMouseUp;
                                    }
                                    if (modelPlusPlots[o].StartLine is { })
                                    {
                                        modelPlusPlots[o].StartLine.MouseDown += modelPlusPlots[p].StartLineMouseDown;
                                        modelPlusPlots[o].StartLine.MouseMove += modelPlusPlots[p].StartLineMouseMove;
                                        modelPlusPlots[o].StartLine.MouseUp += modelPlusPlots[p].StartLineMouseUp;
                                    }

                                    if (modelPlusPlots[o].EndLine is { })
                                    {
                                        modelPlusPlots[o].EndLine.MouseDown += modelPlusPlots[p].EndLineMouseDown;
                                        modelPlusPlots[o].EndLine.MouseMove += modelPlusPlots[p].EndLineMouseMove;
                                        modelPlusPlots[o].EndLine.MouseUp += modelPlusPlots[p].EndLineMouseUp;
                                    }
                                }
                            }
                        }

                }
            }
        }
        /// <summary>
        /// Uses the saved ARGB colour at this plot index when the saved array is long enough,
        /// otherwise the next palette colour that differs from white by at least 1.08.
        /// </summary>
        OxyColor GetOxyColor(IEnumerator<OxyColor> defaultColors, int count) =>
            Properties.Settings.Default.Argbs?.Length > count
                ? Properties.Settings.Default.Argbs[count].ToOxyColor()
                : GetColor(defaultColors, 1.08);
        /// <summary>
        /// Takes the next palette colour, skipping any colour closer to white than
        /// maxColorDifference, and moves the enumerator on past the colour it returns. The
        /// Undefined check steps off the position before the first element.
        /// </summary>
        OxyColor GetColor(IEnumerator<OxyColor> defaultColors, double maxColorDifference = 1)
        {
            if (defaultColors.Current.Equals(OxyColors.Undefined))
                defaultColors.MoveNext();

            var color = defaultColors.Current;
            var colorDiff = OxyColor.ColorDifference(color, OxyColors.White);

            if (colorDiff < maxColorDifference)
            {
                defaultColors.MoveNext();
                color = GetColor(defaultColors, maxColorDifference);
            }
            else
            {
                color = defaultColors.Current;
                defaultColors.MoveNext();
            }

            return color;
        }
        /// <summary>
        /// Finds a major step that gives a few ticks across delta, at 1, 2 or 5 times a power of
        /// ten; expects a positive delta. Examples starting from 1: 37 goes to 10 and returns 10,
        /// 75 returns 20, and 15 goes to 10 then 5 and returns 5. 0.024 goes to 0.1, then 0.01, and
        /// returns 0.01.
        /// </summary>
        private double GetMajorStepFor(double delta, double startTick)
        {
            if (delta >= startTick)
            {
                if (delta > startTick * 10)
                {
                    return GetMajorStepFor(delta, startTick * 10);
                }
                else
                {
                    if (delta < startTick * 1.999)
                    {
                        return GetMajorStepFor(delta, startTick / 2);
                    }
                    else
                    {
                        if (delta >= startTick * 6)
                            return startTick * 2;
                        else
                            return startTick;
                    }
                }
            }
            else
            {
                return GetMajorStepFor(delta, startTick / 10);
            }
        }
        /// <summary>
        /// Adds one decimal place per power of ten below 1; for example, 0.01 gives "0.00", 0.5
        /// gives "0.0" and 10 gives "0". The 0.9999 bound absorbs floating-point error from
        /// repeated multiplication by 10.
        /// </summary>
        private string GetStringFormatFor(double tick, bool point)
        {
            if (tick >= 0.9999)
                return "0";
            else
                if (point)
                return "0." + GetStringFormatFor(tick * 10, false);
            else
                return "0" + GetStringFormatFor(tick * 10, false);
        }
        /// <summary>
        /// Fixes the axis limits, then derives the major step from delta with the search starting
        /// at 1, and the label format from that step.
        /// </summary>
        protected void SetMinMaxForValueModelPlusPlot(ValueModelPlusPlot modelPlusPlot, double max, double min, double delta)
        {
            if (modelPlusPlot is { } && (modelPlusPlot.Axis is { }))
            {
                modelPlusPlot.Axis.Maximum = max;
                modelPlusPlot.Axis.Minimum = min;
                modelPlusPlot.Axis.MajorStep = GetMajorStepFor(delta, 1);
                modelPlusPlot.Axis.StringFormat = GetStringFormatFor(modelPlusPlot.Axis.MajorStep, true);
            }
        }
        /// <summary>
        /// Rescales every value's Y axis to what is visible in the current time window, and thins
        /// the points it feeds to both series. With no data the axis is centred on zero with width
        /// minDelta. Errors are swallowed, as the original comment notes for autovalue mode.
        /// </summary>
        protected virtual Task SetYAxisScale() => Task.Run(() =>
        {
            try
            {
                if (Model is not { } model) return;
                var modelPlusPlots = SelectedValueModels;
                if (modelPlusPlots is { })
                {

                    foreach (var modelPlusPlot in modelPlusPlots)
                    {
                        var valueList = modelPlusPlot.ValueModel.GetValueList.ToList();
                        // The smallest allowed Y span, from the value's digits; for example,
                        // Digits 2 gives 2.4 / 100 = 0.024.
                        var minDelta = 2.4 / Math.Pow(10, modelPlusPlot.ValueModel.Digits);
                        if (valueList.Count < 1)
                        {
                            SetMinMaxForValueModelPlusPlot(modelPlusPlot, minDelta / 2, -minDelta / 2, minDelta);
                        }
                        else
                        {
                            var dateTimeAxis = model.Axes.FirstOrDefault(item => item is OxyPlot.Axes.DateTimeAxis);
                            if (dateTimeAxis is { })
                            {
                                DateTime timeMax = DateTimeAxis.ToDateTime(dateTimeAxis.ActualMaximum);
                                DateTime timeMin = DateTimeAxis.ToDateTime(dateTimeAxis.ActualMinimum);

                                // If the axis's actual maximum converts to a date before 1970, the
                                // window set through Minimum and Maximum is used instead.
                                if (timeMax.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds < 0)
                                {
                                    timeMax = DateTimeAxis.ToDateTime(dateTimeAxis.Maximum);
                                    timeMin = DateTimeAxis.ToDateTime(dateTimeAxis.Minimum);
                                }
                                lock (model.SyncRoot)
                                {
                                    // A 5-minute margin on both sides keeps points just outside
                                    // the window, so lines still run to the plot edges.
                                    var valueListFiltered = modelPlusPlot.ValueModel.GetValueList
                                        .Where(c => DateTime.Compare(c.Date.AddMinutes(5), timeMin) >= 0 &&
                                                !(DateTime.Compare(c.Date.AddMinutes(-5), timeMax) > 0))
                                        .ToList();
                                    var avgValueListFiltered = modelPlusPlot.ValueModel.GetAverageList
                                        .Where(c => DateTime.Compare(c.Date.AddMinutes(5), timeMin) >= 0 &&
                                                 !(DateTime.Compare(c.Date.AddMinutes(-5), timeMax) > 0))
                                        .ToList();
                                    // Above 20 000 points only every nth point is plotted, by
                                    // index: for example, 150 000 points keep every 10th, about 15
                                    // 000, and 25 000 points keep every 2nd. The average list uses
                                    // the same n.
                                    switch (valueListFiltered.Count())
                                    {
                                        case > 100_000 and < 200_000:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered
                                                .Where((c, i) => i % 10 == 0);
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered
                                                .Where((c, i) => i % 10 == 0);
                                            break;
                                        case > 50_000 and < 100_000:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered
                                                .Where((c, i) => i % 5 == 0);
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered
                                                .Where((c, i) => i % 5 == 0);
                                            break;
                                        case > 30_000 and < 50_000:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered
                                                .Where((c, i) => i % 3 == 0);
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered
                                                .Where((c, i) => i % 3 == 0);
                                            break;
                                        case > 20_000 and < 30_000:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered
                                                .Where((c, i) => i % 2 == 0);
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered
                                                .Where((c, i) => i % 2 == 0);
                                            break;
                                        case > 200_000:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered
                                                .Where( (c,i) =>  i % 20 == 0);
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered
                                                .Where((c, i) => i % 20 == 0);
                                            break;
                                        default:
                                            modelPlusPlot.Series[0].ItemsSource = valueListFiltered;
                                            modelPlusPlot.Series[1].ItemsSource = avgValueListFiltered;
                                            break;
                                    }
                                    CurrentDateMinimum = timeMin;
                                    CurrentDateMaximum = timeMax;
                                    // The scale uses only non-NaN points strictly inside the
                                    // window, not the 5-minute margin.
                                    var valuesInTimeWindow = valueListFiltered.Where(x => !double.IsNaN(x.Value) && DateTime.Compare(x.Date, timeMin) >= 0 && !(DateTime.Compare(x.Date, timeMax) > 0));

                                    if (valuesInTimeWindow != null && valuesInTimeWindow.Any())
                                    {
                                        var max = valuesInTimeWindow.Max(x => x.Value);
                                        var min = valuesInTimeWindow.Min(x => x.Value);

                                        var delta = GetDelta(modelPlusPlot, minDelta, ref min, ref max);

                                        SetMinMaxForValueModelPlusPlot(modelPlusPlot, max, min, delta);
                                        modelPlusPlot.SetRangeTextPosition();
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception)
            {
                // can happen in autovalue mode
            }
        });

        /// <summary>
        /// Widens min and max so the line has room, and returns the new span. A spread above
        /// minDelta is padded by a twentieth at the top, and at the bottom too unless the minimum
        /// is about zero, which keeps a zero baseline. For example, 10–30 becomes 9–31 with delta
        /// 22, while 0–30 becomes 0–31.5. A flatter spread is centred on its middle with width
        /// minDelta, so 5 with 0.024 becomes 4.988–5.012. Absolute limits, when set, override both.
        /// </summary>
        protected static double GetDelta(ValueModelPlusPlot modelPlusPlot, double minDelta, ref double minimum, ref double maximum)
        {
            var delta = maximum - minimum;

            if (delta > minDelta)
            {
                delta /= 20.0;
                maximum = maximum + delta;
                if (Math.Abs(minimum) > 0.00001)
                    minimum = minimum - delta;
                delta = maximum - minimum;
            }
            else
            {
                var middle = (maximum + minimum) / 2;
                maximum = middle + minDelta / 2;
                minimum = middle - minDelta / 2;
                delta = minDelta;
            }

            if (modelPlusPlot.AbsoluteMinMax.IsAbsoluteLimit())
            {
                maximum = modelPlusPlot.AbsoluteMinMax.GetMax(maximum);
                minimum = modelPlusPlot.AbsoluteMinMax.GetMin(minimum);
                delta = modelPlusPlot.AbsoluteMinMax.Delta;
            }

            return delta;
        }

        #endregion

        #region graph span logic

        /// <summary>
        /// Sets the window to the last `seconds` of data, ending at the last date. If the sample
        /// nearest the target start lies after it, the sample before is used so the line reaches
        /// the left edge. For example, with 60 s and a last date of 12:10:00 the target is
        /// 12:09:00, a nearest sample at 12:09:02 moves the start one sample earlier, and if it is
        /// the first sample the target time itself is used.
        /// </summary>
        private void SetDateTimeInterval(IMeasureValue valueModel, int seconds)
        {
            try
            {
                var maxTime = LastDate(valueModel);
                var minTimeSpan = DiffDate(maxTime, TimeSpan.FromSeconds(seconds));
                var minTimeData = ValueModelPlusPlot.ClosestTo(valueModel.GetValueList.ToList(), minTimeSpan);
                if (minTimeData.Date > minTimeSpan)
                {
                    var index = valueModel.GetValueList.IndexOf(minTimeData);
                    if (index > 0)
                    {
                        minTimeData = valueModel.GetValueList[index - 1];
                        SetDateTimeMinMax(maxTime, minTimeData.Date);
                    }
                    else
                    {
                        // no interval
                        SetDateTimeMinMax(maxTime, minTimeSpan);
                    }
                }
                else
                {
                    SetDateTimeMinMax(maxTime, minTimeData.Date);
                }
            }
            catch (Exception)
            {
                // possible if there are no data points present
            }
        }

        /// <summary>
        /// Returns the sample whose date is nearest to the given date.
        /// </summary>
        private CommandCommunication.Model.DateValue GetDateValueWithinSeconds(IMeasureValue valueModel, DateTime date)
        {
            return ValueModelPlusPlot.ClosestTo(valueModel.GetValueList, date);
        }

        /// <summary>
        /// Note the argument order, maximum first; writes the window into the date axis's fixed
        /// Minimum and Maximum, and does nothing when the model has no date axis.
        /// </summary>
        protected virtual void SetDateTimeMinMax(DateTime maxTime, DateTime minTime)
        {
            Axis dateAxis = Model.Axes.FirstOrDefault(item => item is DateTimeAxis);
            if (dateAxis is { })
            {
                dateAxis.Minimum = DateTimeAxis.ToDouble(minTime);
                dateAxis.Maximum = DateTimeAxis.ToDouble(maxTime);
            }
        }
        /// <summary>
        /// Chooses the time window from the first selected value; nothing happens when paused or
        /// with no values. A first date at or before 1970 shows everything, a manual zoom shows
        /// that many seconds (at least 10), and a fixed first value shows everything. Otherwise:
        /// under 60 s of data shows the last 60 s, data shorter than the default length (or
        /// UseMaxTimeInterval) shows everything, and longer data shows the last default length. For
        /// example, with a 10-minute default, 25 minutes of data shows the last 10 and 5 minutes
        /// shows all.
        /// </summary>
        public void SetDateTimeMaxAndMin()
        {
            if (SelectedValueModels is null || SelectedValueModels.Count == 0)
                return;

            if (_isPaused)
                return;

            var valueModel = SelectedValueModels.First().ValueModel;
            if (valueModel is { })
            {
                var firstDate = FirstDate(valueModel);
                var lastDate = LastDate(valueModel);

                if (firstDate.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds <= 0)
                {
                    SetDateTimeMinMax(lastDate, firstDate);
                }
                else if (ManualTimeZoom > 0)
                {
                    if (ManualTimeZoom < 10)
                        ManualTimeZoom = 10;
                    SetDateTimeInterval(valueModel, ManualTimeZoom);
                }
                // maintain the intervall when switching views
                else if (FirstValueIsFixed)
                {
                    SetDateTimeMinMax(lastDate, firstDate);
                }
                else
                {
                    var span = lastDate.Subtract(firstDate);
                    int interval = (int)AppSettingsModel.Instance.DefaultTimeAxisLength.TotalSeconds;
                    var spanTime = span.TotalSeconds;
                    if (spanTime < 60)
                    {
                        SetDateTimeInterval(valueModel, 60);
                    }
                    else if (spanTime < interval || UseMaxTimeInterval)
                    {
                        SetDateTimeMinMax(lastDate, firstDate);
                    }
                    else
                    {
                        SetDateTimeInterval(valueModel, interval);
                    }
                }
            }
        }
        /// <summary>
        /// Overridable date hooks; a null value gives MinValue or MaxValue.
        /// </summary>
        protected virtual DateTime FirstDate(IMeasureValue valueModel) => valueModel is { } ? valueModel.GetFirstDate : DateTime.MinValue;
        protected virtual DateTime LastDate(IMeasureValue valueModel) => valueModel is { } ? valueModel.GetLastDate : DateTime.MaxValue;
        protected virtual DateTime DiffDate(DateTime diff, TimeSpan timeSpan) => diff.Subtract(timeSpan);

        /// <summary>
        /// Each change of the date axis first rescales Y and redraws for the new window. A pan then
        /// pauses and a reset unpauses. Wrappers also call this with a synthetic Reset.
        /// </summary>
        private async void OnDateAxisChanged(object sender, AxisChangedEventArgs e)
        {
            await SetYAxisScale();
            InvalidateModel();

            try
            {
                switch (e.ChangeType)
                {
                    case AxisChangeTypes.Pan:
                        {
                            IsPaused = true;
                            break;
                        }
                    case AxisChangeTypes.Zoom:
                        {
                            if (sender is DateTimeAxis axis)
                            {
                                // OxyPlot stores dates as days since its reference date, so the
                                // axis width converts to a TimeSpan by subtracting ToDateTime(0);
                                // for example, a width of 0.25 gives 6 hours.
                                double xAxisMin = axis.ActualMinimum;
                                double xAxisMax = axis.ActualMaximum;
                                double delta = xAxisMax - xAxisMin;
                                var dateTime = DateTimeAxis.ToDateTime(delta);
                                var refDate = DateTimeAxis.ToDateTime(0);
                                var timeSpan = dateTime.Subtract(refDate);
                                // The zoomed width becomes the manual span in seconds, so later
                                // live updates keep this width.
                                ManualGraphSpan = timeSpan;
                                IsPaused = true;

                                // The field is written directly because the FirstValueIsFixed
                                // setter would overwrite the new span with the default length.
                                _firstValueIsFixed = false;
                                RaisePropertyChanged(nameof(FirstValueIsFixed));
                                InvalidateModel(false);
                            }

                            break;
                        }
                    case AxisChangeTypes.Reset:
                        {
                            IsPaused = false;
                            break;
                        }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only when the manual span is zero, measures the date axis's current width into
        /// LiveTimeSpan and notifies.
        /// </summary>
        protected void SetLiveGraphSpan()
        {
            if (Model is { })
            {
                if (_manualGraphSpan.Equals(TimeSpan.Zero))
                {
                    var dateTimeAxis = Model.Axes.FirstOrDefault(axes => axes is OxyPlot.Axes.DateTimeAxis);
                    var minimum = dateTimeAxis.ActualMinimum;
                    var maximum = dateTimeAxis.ActualMaximum;
                    var delta = maximum - minimum;
                    var dateTime = DateTimeAxis.ToDateTime(delta);
                    var refDate = DateTimeAxis.ToDateTime(0);
                    var timeSpan = dateTime.Subtract(refDate);
                    LiveTimeSpan = timeSpan;
                    RaisePropertyChanged(nameof(LiveTimeSpan));
                }
            }
        }

        #endregion

        #region plot helper

        /// <summary>
        /// Creates the bottom date axis keyed "x1", which every series and annotation refers to. It
        /// starts at 1970 with no padding and uses the long time format "T". The axis replaces any
        /// existing date axis, and its AxisChanged event drives OnDateAxisChanged.
        /// </summary>
        protected void AddTimeAxis()
        {
            var axis = new DateTimeAxis
            {
                Title = Resources.Time,
                StringFormat = "T",
                Position = AxisPosition.Bottom,
                MaximumPadding = 0,
                MinimumPadding = 0,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                AxislineStyle = LineStyle.Solid,
                MinorStep = 1,
                IntervalLength = _dateTimeIntervallLenght,
                Key = "x1",
                Minimum = DateTimeAxis.ToDouble(new DateTime(1970, 01, 01))
            };
            axis.AxisChanged += OnDateAxisChanged;

            if (Model is { } model)
            {
                lock (model.SyncRoot)
                {
                    if (Model is { })
                    {
                        var oldAxis = Model.Axes.FirstOrDefault(item => item is OxyPlot.Axes.DateTimeAxis);
                        if (oldAxis is { }) Model.Axes.Remove(oldAxis);
                        Model.Axes.Add(axis);
                    }
                }
            }
        }

        /// <summary>
        /// Zooms the date axis to the full first-to-last range of the first selected value.
        /// </summary>
        protected void Zoom()
        {
            try
            {
                var firstDate = FirstDate(SelectedValueModels[0].ValueModel);
                var secondDate = LastDate(SelectedValueModels[0].ValueModel);
                double date1 = DateTimeAxis.ToDouble(firstDate);
                double date2 = DateTimeAxis.ToDouble(secondDate);
                // A zero span sets ManualTimeZoom to -1, so later window updates do not cut this
                // range back to a manual span.
                ManualGraphSpan = TimeSpan.Zero;
                var axis = Model.Axes.FirstOrDefault(item => item is OxyPlot.Axes.DateTimeAxis);
                if (axis is { }) axis.Zoom(date1, date2);
                InvalidateModel(false);
            }
            catch (Exception)
            {
                // can occure in autovalue mode when there are no data points
            }
        }
        #endregion

        #region Buttons

		/// <summary>
		/// Button: Toggles between showing all series in one chart and in separate charts
		/// </summary>
		public RelayCommand ToggleSingleChartMutipleCharts => new RelayCommand(() =>
        {
            // Flips between one overlaid graph and stacked bands and rebuilds the plot
            // synchronously. The pause state is restored afterwards because OnInitPlotAsync always
            // unpauses.
            AppSettingsModel.Instance.ShowSeriesInOneGraph = !AppSettingsModel.Instance.ShowSeriesInOneGraph;
            var isPaused = IsPaused;
            lock(_locker)
            Task.WaitAll(new Task[] { OnInitPlotAsync(SelectedValues) });
            IsPaused = isPaused;
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
		/// <summary>
		/// Writes the container's markers from the database to a data file through MarkerHelper.
		/// </summary>
		public RelayCommand CreateLogfile4Marker => new RelayCommand(() =>
        {
            MarkerHelper.CreateDatatFileFromDatabase(SelectedValues.Container as IMeasurementDateContainer);

            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
        /// <summary>
        /// Same as above, but the markers are written as a CSV file.
        /// </summary>
        public RelayCommand CreateCSVfile4Marker => new RelayCommand(() =>
        {
            MarkerHelper.CreateCSVFileFromDatabase(SelectedValues.Container as IMeasurementDateContainer);

            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });

		/// <summary>
		/// Button: Sets the range to the entire lenght of the selected datapoints
		/// </summary>
		public RelayCommand FitToScreenCommand => new RelayCommand(async () =>
        {
            // Does nothing when any value has no points; zooms to all data, rescales Y for it, and
            // redraws without resetting the axes.
            if (SelectedValueModels is null || SelectedValueModels.Any(vm => vm.ValueModel.ValueList?.Count == 0))
                return;
            Zoom();
            await SetYAxisScale();
            RefreshModel(false);
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
		/// <summary>
		/// Button: Sets the range cursor to he range of the visible graphs
		/// </summary>
		public RelayCommand SetCursorCommand => new RelayCommand(() =>
        {
            // Replays the last plot click as a Ctrl+left press and a release on every value, so
            // each one builds its range cursor from that position; nothing happens if there has
            // been no click yet.
            if (SelectedValueModels is null || SelectedValueModels.Any(vm => vm.ValueModel.ValueList.Count == 0))
                return;

            if (_eventArgs == null)
                return;

            // The stored event is changed in place, so later readers of _eventArgs see Left and
            // Control.
            _eventArgs.ChangedButton = OxyMouseButton.Left;
            _eventArgs.ModifierKeys = OxyModifierKeys.Control;
            foreach (var item in SelectedValueModels)
            {
                item.RangeMouseDown(null, _eventArgs);
                item.RangeMouseUp(null, new OxyMouseEventArgs());
            }
            RefreshModel(false);
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
		/// <summary>
		/// Button: Deltes the range cursor
		/// </summary>
		public RelayCommand DeleteCursorCommand => new RelayCommand(() =>
        {
            if (SelectedValueModels is null)
                return;

            if (SelectedValueModels.Any(vm => vm.ValueModel.ValueList.Count == 0))
                return;

            foreach (var item in SelectedValueModels)
            {
                // Each wrapper clears its own range annotations.
                item.ResetAnnotations();
            }
            RefreshModel(false);
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
        public RelayCommand PauseGraphCommand => new RelayCommand(() =>
        {
            // Toggling triggers a refresh; unpausing a live graph resets the axes so it jumps to
            // the newest data.
            IsPaused = !IsPaused;
            RefreshModel(false);
        });
        public RelayCommand SetGraphSpanCommand => new RelayCommand(() =>
        {
            // SetDateTimeMaxAndMin returns early while paused, so the pause is lifted for the call
            // and restored afterwards.
            var pause = IsPaused;
            IsPaused = false;
            SetDateTimeMaxAndMin();
            IsPaused = pause;
            // Clearing the fixed first value restores the default span; the forced refresh then
            // resets the axes to the window just set.
            FirstValueIsFixed = false;
            RefreshModel(false, true);
        });

        public RelayCommand ToggleLegendVisibilityCommand => new RelayCommand(() =>
        {
            if (Model is null) return;

            // Also raises the position command's CanExecuteChanged, because that command is
            // enabled only while the legend is visible; the new visibility is saved to settings.
            Model.IsLegendVisible = !Model.IsLegendVisible;
            ToggleLegendPositionCommand?.RaiseCanExecuteChanged();
            Properties.Settings.Default.IsLegendVisible = Model.IsLegendVisible;
            Properties.Settings.Default.Save();
            RefreshModel(false);
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        });
        /// <summary>
        /// Cached in a field, so CanExecuteChanged reaches the instance the view is bound to. It
        /// cycles TopLeft, TopRight, BottomRight, BottomLeft and back, any other position goes to
        /// TopLeft, and the result is saved as a byte.
        /// </summary>
        public RelayCommand ToggleLegendPositionCommand => _toggleLegendPositionCommand ??= new RelayCommand(() =>
        {
            if (Model is null) return;

            switch (Model.Legends[0].LegendPosition)
            {
                case LegendPosition.TopLeft:
                    Model.Legends[0].LegendPosition = LegendPosition.TopRight;
                    break;
                case LegendPosition.TopRight:
                    Model.Legends[0].LegendPosition = LegendPosition.BottomRight;
                    break;
                case LegendPosition.BottomRight:
                    Model.Legends[0].LegendPosition = LegendPosition.BottomLeft;
                    break;
                case LegendPosition.BottomLeft:
                    Model.Legends[0].LegendPosition = LegendPosition.TopLeft;
                    break;

                default:
                    Model.Legends[0].LegendPosition = LegendPosition.TopLeft;
                    break;
            }
            Properties.Settings.Default.LegendPosition = (byte)Model.Legends[0].LegendPosition;
            Properties.Settings.Default.Save();
            RefreshModel(false);
            if (_eventArgs != null)
                _eventArgs.Handled = true;
        }, () => Model?.IsLegendVisible == true);
        public RelayCommand<ValueModelPlusPlot> CheckSelectionCommand =>
            new RelayCommand<ValueModelPlusPlot>(async (valueModel) =>
            {
                // After 150 ms, a wrapper that is still the current selection and still marked
                // selected is deselected; any other argument only triggers a redraw.
                await Task.Delay(150);
                if (valueModel is { } and var value && value == _selectedValueModel)
                    if (value.IsSelected)
                        SelectedValueModel = null;
                RefreshModel(false);
            });

        protected enum AxisVisibilty
        {
            /// <summary>
            /// Invalid exists only until a style is first applied; both switches treat it as
            /// Normal.
            /// </summary>
            Invalid, Normal, Narrow, Hidden
        }
        private AxisVisibilty _axisVisibilty = AxisVisibilty.Invalid;

        /// <summary>
        /// Cycles Normal, Narrow, Hidden and back to Normal, with Invalid going to Normal. The
        /// choice is saved as a byte and applied with the same tier distances as SetAxisVisbility.
        /// </summary>
        public RelayCommand ShowHideAxisCommand => new RelayCommand(async () =>
        {
            int axisTierDistance = 4;

            LinearAxis defaultAxis;
            switch (_axisVisibilty)
            {
                case AxisVisibilty.Normal:
                    {
                        _axisVisibilty = AxisVisibilty.Narrow;
                        defaultAxis = GetDefaultNarrowAxis();
                        axisTierDistance = 2;
                        break;
                    }
                case AxisVisibilty.Narrow:
                    {
                        _axisVisibilty = AxisVisibilty.Hidden;
                        defaultAxis = GetDefaultHiddenAxis();
                        axisTierDistance = -40;
                        break;
                    }
                case AxisVisibilty.Hidden:
                default:
                    {
                        _axisVisibilty = AxisVisibilty.Normal;
                        defaultAxis = GetDefaultAxis();
                        break;
                    }
            }
            Properties.Settings.Default.AxisVisibilty = (byte)_axisVisibilty;
            Properties.Settings.Default.Save();

            SetAxis(defaultAxis, axisTierDistance);
        });

        /// <summary>
        /// Template for the normal style: full title distance and a solid axis line.
        /// </summary>
        private static LinearAxis GetDefaultAxis()
        {
            var axis = new LinearAxis { AxisTitleDistance = 8, AxislineStyle = LineStyle.Solid, };
            return axis;
        }
        /// <summary>
        /// Template for the hidden style: no title and transparent text and ticks.
        /// </summary>
        private static LinearAxis GetDefaultHiddenAxis()
        {
            var axis = new LinearAxis
            {
                AxisTitleDistance = 0,
                AxisTickToLabelDistance = 2,
                AxislineStyle = LineStyle.None,
                TitleFormatString = string.Empty,
                Angle = -90,
                TextColor = OxyColors.Transparent,
                TicklineColor = OxyColors.Transparent
            };
            return axis;
        }
        /// <summary>
        /// Template for the narrow style: no title, tight spacing and rotated labels.
        /// </summary>
        private static LinearAxis GetDefaultNarrowAxis()
        {
            var axis = new LinearAxis
            {
                AxisTitleDistance = 2,
                AxisTickToLabelDistance = 0,
                TitleFormatString = string.Empty,
                AxislineStyle = LineStyle.Solid,
                Angle = -90,
            };
            return axis;
        }
        /// <summary>
        /// Copies the template's look onto every axis except the date axis. Visibility comes from
        /// the current style rather than the template, and with no title the axis line takes the
        /// title colour, otherwise black. Then the tier distance is set and the chart refreshed;
        /// the nested lock in RefreshModel does not block, because Monitor locks can be re-entered
        /// by the same thread.
        /// </summary>
        private void SetAxis(LinearAxis defaultAxis, double axisTierDistance)
        {
            if (Model is not { } model) return;
            lock (model.SyncRoot)
            {
                foreach (Axis axis in model.Axes)
                {
                    if (axis is OxyPlot.Axes.DateTimeAxis)
                        continue;

                    axis.AxisTitleDistance = defaultAxis.AxisTitleDistance;
                    axis.AxisTickToLabelDistance = defaultAxis.AxisTickToLabelDistance;
                    axis.TitleFormatString = defaultAxis.TitleFormatString;
                    axis.IsAxisVisible = defaultAxis.IsAxisVisible;
                    axis.AxislineStyle = defaultAxis.AxislineStyle;
                    axis.Angle = defaultAxis.Angle;
                    axis.FontSize = defaultAxis.FontSize;
                    axis.TextColor = defaultAxis.TextColor;
                    axis.IsAxisVisible = _axisVisibilty != AxisVisibilty.Hidden;
                    axis.TicklineColor = defaultAxis.TicklineColor;
                    axis.AxislineColor = axis.TitleFormatString.Equals(string.Empty)
                        ? axis.TitleColor
                        : OxyColors.Black;
                }

                Model.AxisTierDistance = axisTierDistance;
                RefreshModel(false);
            }
        }

        

        #endregion
    }
}
