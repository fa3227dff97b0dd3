/*
 * Lets the user mark a time range on an OxyPlot chart of one measured value and shows the minimum,
 * maximum and average of the samples inside it. The same class also handles selection
 * highlighting, the average-series toggles and the series colour. The mouse handlers for the
 * Range, StartLine and EndLine annotations set two indices into ValueModel.ValueList.
 * GetAverageOfSeries then computes statistics over those indices, SetAnnotations places the
 * min/max/average lines, the label and the plot subtitle, and ResetAnnotations clears all of it.
 * The caller must assign Axis, Series, Range, the five line annotations and TextAnnotation before
 * any handler or selection method runs, because those members dereference them without null
 * checks.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using LineAnnotation = OxyPlot.Annotations.LineAnnotation;
using VelvaNix.Extension;

namespace VelvaNix.Model
{
  /// <summary>
  /// Wraps one value's series and annotations on a shared PlotModel; RangeChanged reports each new
  /// range to the owner, or default dates when the range is cleared.
  /// </summary>
  public class ValueModelPlusPlot : ObservableObject
  {
    #region data members//################

    private PlotModel _model;
    /// <summary>
    /// NaN means no Alt-click selection is half done; otherwise it holds the axis X of the first
    /// click until the second click finishes the range.
    /// </summary>
    private double _startX = double.NaN;
    /// <summary>
    /// Maps stroke thicknesses for selection: Normal becomes Highlighted and any other value
    /// becomes Background; UnSelect maps Highlighted back to Normal and any other value to
    /// Background.
    /// </summary>
    private Func<double, double> Select = new Func <double, double>(selection => selection == (int)SelectionState.Normal ? (int)SelectionState.Highlighted : (int)SelectionState.Background);
    private Func<double, double> UnSelect = new Func<double, double>(selection => selection == (int)SelectionState.Highlighted ? (int)SelectionState.Normal : (int)SelectionState.Background);
    /// <summary>
    /// Inclusive bounds, as indices into ValueModel.ValueList, of the samples that
    /// GetAverageOfSeries averages; they may be in either order.
    /// </summary>
    private int _firstDateValueIndex;
    private int _lastDateValueIndex;
    /// <summary>
    /// Dates of the range ends, used only to compute the span shown in the subtitle.
    /// </summary>
    private DateTime _firstDateRangeAvg;
    private DateTime _lastDateRangeAvg;
    private RelayCommand _toggleAvgLineVisibilityCommand;
    private RelayCommand _toggleAvgLineThicknessCommand;
    private Color _selectedColor;
    #endregion //data members

    #region constructors//################

    /// <summary>
    /// The static MarkerHelper flag is switched on for every plot, not just this one; min/max data
    /// comes from the repository per ValueID, and onUpdateAxis is handed on to that model.
    /// </summary>
    public ValueModelPlusPlot(PlotModel model, IMeasureValue valueModel, Action onUpdateAxis)
    {
      MarkerHelper.IsTextVisible = true;
      _model = model;
      ValueModel = valueModel;
      AbsoluteMinMax = AbsoluteMinMaxModel.GetAbsoluteMinMax(RepositoryAccess.Repo, valueModel.ValueID, onUpdateAxis);
      RaisePropertyChanged(nameof(IsAverageVisible));
      RaisePropertyChanged(nameof(IsAverageSelected));
    }
    #endregion //constructors

    #region interface//##################
   
    public AbsoluteMinMaxModel AbsoluteMinMax { get; private set; }

    public IMeasureValue ValueModel { get; private set; }

    public LinearAxis Axis { get; set; }

    public List<LineSeries> Series { get; set; }

    public OxyPlot.Annotations.RectangleAnnotation Range { get; set; }

    public OxyPlot.Annotations.LineAnnotation StartLine { get; set; }

    public OxyPlot.Annotations.LineAnnotation EndLine { get; set; }

    public LineAnnotation MinLine { get; set; }

    public LineAnnotation MaxLine { get; set; }

    public LineAnnotation AverageLine { get; set; }

    public OxyPlot.Annotations.TextAnnotation TextAnnotation { get; set; }
    
    /// <summary>
    /// Static, so all instances share it: when every series is drawn in one graph, the range texts
    /// of all instances are collected in this one text box.
    /// </summary>
    public static  OxyPlot.Annotations.TextAnnotation SingleTextAnnotation { get; set; }

    /// <summary>
    /// Minimum, Maximum and Average hold the last computed range statistics and are NaN after
    /// ResetAnnotations.
    /// </summary>
    public double Minimum { get; private set; }

    public double Maximum { get; private set; } 
    
    public double Average { get; private set; }

    public int AverageCount { get; private set; }

    public int TotalCount { get; internal set; }

    /// <summary>
    /// A non-empty label text is the sign that a range has been computed; without one,
    /// default(DateTime) is returned instead of reading Range.
    /// </summary>
    public DateTime GetFirstDate()
    {
      return TextAnnotation?.Text?.Length > 0 ? DateTimeAxis.ToDateTime(Range.MinimumX) : (DateTime)(default);
    }


    public DateTime GetLastDate()
    {
      return TextAnnotation?.Text?.Length > 0 ? DateTimeAxis.ToDateTime(Range.MaximumX) : (DateTime)(default);
    }


    /// <summary>
    /// Returns a zero span when no range is set, since both dates are then default.
    /// </summary>
    public TimeSpan GetSpan()
    {
      return GetLastDate().Subtract(GetFirstDate());
    }

    #endregion //interface

    #region private //####################

    /// <summary>
    /// Takes the absolute difference of the two range dates and rounds to whole seconds. For
    /// example, 2 min 3.7 s has more than 500 ms, so a second is added and the milliseconds are
    /// dropped, giving 2 min 4 s; 2 min 3.4 s gives 2 min 3 s.
    /// </summary>
    private TimeSpan GetSpan(double start, double end)
    {
      TimeSpan span = DateTime.Compare(_firstDateRangeAvg, _lastDateRangeAvg) <= 0 ?
                                _lastDateRangeAvg.Subtract(_firstDateRangeAvg) : _firstDateRangeAvg.Subtract(_lastDateRangeAvg);
      if (span.Milliseconds > 500)
        span = span.Add(TimeSpan.FromSeconds(1));
      return new TimeSpan(span.Days, span.Hours, span.Minutes, span.Seconds, 0);
    }
    
    /// <summary>
    /// Converts the mouse position to a date through the Range annotation's axes.
    /// </summary>
    private DateTime GetDefaultPositionX(OxyMouseEventArgs e)
    {
      return DateTimeAxis.ToDateTime(Range.InverseTransform(e.Position).X);
    }
    
    /// <summary>
    /// Snaps the date, passed by reference, to the nearest sample and returns that sample's index;
    /// returns null and leaves the date alone when ClosestTo finds nothing.
    /// </summary>
    private int? GetDateValueIndex(ref DateTime date)
    {
      var list = ValueModel.ValueList;
      var dateValue = ClosestTo(list, date);
      if (dateValue != null)
      {
        date = dateValue.Date;
        return list.IndexOf(dateValue);
      }
      return null;
    }
    
    /// <summary>
    /// Selects the samples between the two indices inclusively, whatever their order; with first =
    /// 7 and last = 3 it takes indices 3 to 7, five values. Returns false with zeroed outputs when
    /// the selection is empty, and AverageCount is updated only on success.
    /// </summary>
    private bool GetAverageOfSeries(out double average, out double min, out double max)
    {
      var list = ValueModel.ValueList;
      var collection = _lastDateValueIndex > _firstDateValueIndex ?
        list.Where((dv, index) => index >= _firstDateValueIndex && index <= _lastDateValueIndex) :
        list.Where((dv, index) => index >= _lastDateValueIndex && index <= _firstDateValueIndex);
      if (collection.Count() > 0)
      {
        var source = collection.Select(v => v.Value);
        AverageCount = source.Count();
        average = source.Average(v => v);
        min = source.Min();
        max = source.Max();
        return true;
      }
      else
      {
        min = max = average = default;
        return false;
      }
    }

    #endregion //private

    #region public methods//#############

    /// <summary>
    /// Linear scan on the absolute tick distance; because the comparison is strict, the earlier of
    /// two equally close elements wins. A null or empty collection gives null.
    /// </summary>
    public static DateValue ClosestTo(IEnumerable<DateValue> collection, DateTime target)
    {
      DateValue closest = null;
      if (collection != null)
      {
        // Calculate the smallest span.
        Int64 minDifference = Int64.MaxValue;
        foreach (var element in collection)
        {
          var difference = Math.Abs((element.Date - target).Ticks);
          if (minDifference > difference)
          {
            minDifference = difference;
            closest = element;
          }
        }
      }
      return closest;
    }
    #endregion //public methods

    #region event//#######################

    /// <summary>
    /// Alt+left click works in two steps: the first click sets the start line, and the second sets
    /// the end line, computes the statistics and clears _startX so the next click starts again.
    /// Ctrl+left click clears the range. Every left click redraws and is marked handled.
    /// </summary>
    public void RangeMouseDown(object sender, OxyMouseDownEventArgs e)
    {
      if (e.ChangedButton == OxyMouseButton.Left)
      {
        if (e.IsAltDown)
        {
          if (double.IsNaN(_startX))
          {
            DateValue dateValueEventArg = null;
            try
            {
              // A hit on a data point gives an exact sample; any other hit throws on purpose, so
              // the catch block falls back to snapping the mouse position.
              var item = e.HitTestResult?.Item;
              if (item is DateValue)
              {
                var dv = item as DateValue;
                dateValueEventArg = dv;
                // The index is looked up by date, so the first sample with that timestamp is used.
                DateValue date = ValueModel.ValueList.FirstOrDefault(v => v.Date == dv.Date);
                _firstDateValueIndex = ValueModel.ValueList.IndexOf(date);
                _firstDateRangeAvg = dv.Date;
              }
              else
                throw new ArgumentNullException("RangeMouseDown", "hitTestresult not succesfull");
            }
            catch
            {
              // Fallback: nearest sample to the cursor. An equal end index is stepped back by one
              // so the bounds differ, and the result is clamped at 0.
              var date = GetDefaultPositionX(e);
              _firstDateValueIndex = GetDateValueIndex(ref date) ?? _firstDateValueIndex;
              if (_firstDateValueIndex == _lastDateValueIndex)
                _firstDateValueIndex--;
              if (_firstDateValueIndex < 0) _firstDateValueIndex = 0;
              // Only an empty list leaves dateValueEventArg null, and then the start click has no
              // effect.
              if (ValueModel.ValueList.Any())
              {
                dateValueEventArg = ValueModel.ValueList[_firstDateValueIndex];
                _firstDateRangeAvg = dateValueEventArg.Date;
              }
            }
            if (dateValueEventArg != null) 
            {
              // Clears any earlier range before the new start is drawn; the range is collapsed to
              // a single X until the second click.
              ResetAnnotations();
              _startX = DateTimeAxis.ToDouble(dateValueEventArg.Date);
              Range.MinimumX = _startX;
              Range.MaximumX = _startX;
              RangeChanged?.Invoke(DateTimeAxis.ToDateTime(Range.MinimumX), DateTimeAxis.ToDateTime(Range.MaximumX));
              StartLine.X = _startX;
              // A thickness of 5 shows the line being set; the mouse-up handlers set it back to 1.
              StartLine.StrokeThickness = 5;
            }
          }
          else
          {
            DateValue dateValueEventArg = null;
            try
            {
              var hitInfo = e.HitTestResult?.Item;
              if (hitInfo is DateValue)
              {
                var dv = hitInfo as DateValue;
                dateValueEventArg = dv;
                DateValue date = ValueModel.ValueList.FirstOrDefault(v => v.Date == dv.Date);
                _lastDateValueIndex = ValueModel.ValueList.IndexOf(date);
                _lastDateRangeAvg = dv.Date;
              }
              else
                throw new ArgumentNullException("RangeMouseDown", "hitTestresult not succesfull");
            }
            catch
            {
              // Same fallback as for the start, but it sets the end index; if that equals the
              // start index it is stepped back by one and clamped at 0.
              var date = GetDefaultPositionX(e);
              _lastDateValueIndex = GetDateValueIndex(ref date) ?? _lastDateValueIndex;
              if (_firstDateValueIndex == _lastDateValueIndex)
                _lastDateValueIndex--;
              if (_lastDateValueIndex < 0) _lastDateValueIndex = 0;
              dateValueEventArg = ValueModel.ValueList[_lastDateValueIndex];
              _lastDateRangeAvg = dateValueEventArg.Date;
            }
            if (dateValueEventArg != null)
            {
              var x = DateTimeAxis.ToDouble(dateValueEventArg.Date);
              // Min/Max order the rectangle, so the second click may be left or right of the
              // first.
              Range.MinimumX = Math.Min(x, _startX);
              Range.MaximumX = Math.Max(x, _startX);
              RangeChanged?.Invoke(DateTimeAxis.ToDateTime(Range.MinimumX), DateTimeAxis.ToDateTime(Range.MaximumX));
              EndLine.X = x;
              EndLine.StrokeThickness = 5;
              if (GetAverageOfSeries(out double average, out double min, out double max))
                SetAnnotations(average, min, max);
              _startX = double.NaN;
            }
          }
        }
        else if (e.IsControlDown)
        {
          ResetAnnotations();
        }
        _model.InvalidatePlot(false);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Puts every range element back to its empty state: the lines get NaN positions, the rectangle
    /// collapses to 0..0, the label texts and the subtitle are emptied and the statistics become
    /// NaN. Clearing SingleTextAnnotation makes the next SetAnnotations install a fresh shared
    /// label.
    /// </summary>
    internal void ResetAnnotations()
    {
      _startX = double.NaN;
      Range.MinimumX = 0;
      Range.MaximumX = 0;
      RangeChanged?.Invoke(default, default);
      StartLine.X = _startX;
      EndLine.X = _startX;
      MinLine.Y = _startX;
      MaxLine.Y = _startX;
      AverageLine.Y = _startX;
      MinLine.Text = string.Empty;
      MaxLine.Text = string.Empty;
      AverageLine.Text = string.Empty;
      Minimum = double.NaN;
      Maximum = double.NaN;
      Average = double.NaN;
      TextAnnotation.StrokeThickness = 0;
      TextAnnotation.Background = OxyColors.Transparent;
      TextAnnotation.Text = string.Empty;
      SingleTextAnnotation = null;
      Range.Text = string.Empty;
      _model.Subtitle = string.Empty;
    }

    /// <summary>
    /// x1 and x2 are the line positions in left-to-right order and are used only for the subtitle.
    /// </summary>
    private void SetAnnotations(double average, double min, double max)
    {
      double x1, x2;
      if (EndLine.X > StartLine.X)
      {
        x1 = StartLine.X;
        x2 = EndLine.X;
      }
      else
      {
        x1 = EndLine.X;
        x2 = StartLine.X;
      }
      MinLine.Y = min;
      MaxLine.Y = max;
      AverageLine.Y = average;
      Minimum = min;
      Maximum = max;
      Average = average;
      // The min/max/average lines are cut to the horizontal extent of the selected range.
      MinLine.MaximumX = MaxLine.MaximumX = AverageLine.MaximumX = Range.MaximumX;
      MinLine.MinimumX = MaxLine.MinimumX = AverageLine.MinimumX = Range.MinimumX;
      SetRangeTextPosition();
      MinLine.Text = Resources.Min;
      // Staggered label positions (0.95, 0.97, 0.99) keep the three labels from landing on the
      // same spot at the line ends.
      MinLine.TextLinePosition = .95;
      MinLine.TextOrientation = AnnotationTextOrientation.Horizontal;
      MinLine.TextPadding = 2;
      MaxLine.Text = Resources.Max;
      MaxLine.TextLinePosition = .97;
      MaxLine.TextOrientation = AnnotationTextOrientation.Horizontal;
      MaxLine.TextPadding = 2;
      AverageLine.Text = Resources.Avg;
      AverageLine.TextLinePosition = .99;
      AverageLine.TextOrientation = AnnotationTextOrientation.Horizontal;
      AverageLine.TextPadding = 2;
      TextAnnotation.Text = GetRangeText(min, max, average);

      if (!string.IsNullOrEmpty(TextAnnotation.Text))
      {
        TextAnnotation.StrokeThickness = 1;
        TextAnnotation.Background = OxyColors.WhiteSmoke;
        // In one-graph mode, the first instance to produce text takes over the shared label. It
        // removes every TextAnnotation from the model under SyncRoot, adds its own and writes its
        // text.
        if (AppSettingsModel.Instance.ShowSeriesInOneGraph)
        {
          if (SingleTextAnnotation == null)
          {
            SingleTextAnnotation = TextAnnotation;
            lock (_model.SyncRoot)
            {
              var textanots = _model.Annotations.Where(a => a is OxyPlot.Annotations.TextAnnotation).Select(a => a as OxyPlot.Annotations.TextAnnotation);
              textanots.ToList().ForEach(a => _model.Annotations.Remove(a));
              _model.Annotations.Add(SingleTextAnnotation);
            }
            SingleTextAnnotation.Text = TextAnnotation.Text + "\n\n";
          }
          else
          {
            // Tags are cast to int, so both tags must hold boxed ints. An equal tag means this
            // instance owns the shared label and replaces its text; any other instance appends its
            // text, each block ending in a blank line.
            if ((int)TextAnnotation.Tag == (int)SingleTextAnnotation.Tag)
            {
              SingleTextAnnotation.Text = TextAnnotation.Text + "\n\n";
            }
            else
              SingleTextAnnotation.Text += TextAnnotation.Text + "\n\n";
          }
        }
      }
      _model.Subtitle = GetSubTitle(x1, x2);
    }

    /// <summary>
    /// Builds the label text in the order max, min, average, each formatted with the value's
    /// StrFormat. In one-graph mode it is headed by the name and the bracketed unit; NaN values are
    /// left out.
    /// </summary>
    private string GetRangeText(double min, double max, double avg)
    {
      string rangeText = string.Empty;
      if (AppSettingsModel.Instance.ShowSeriesInOneGraph)
        rangeText += ValueModel.Name + " " + (!string.IsNullOrEmpty(ValueModel.Unit) ? $"[{ValueModel.Unit}]" : string.Empty) + "\n";

      if (!double.IsNaN(max))
        rangeText += Resources.Max + ":\t" + max.ToString(ValueModel.StrFormat ?? "") + "\n";
      if (!double.IsNaN(min))
        rangeText += Resources.Min + ":\t" + min.ToString(ValueModel.StrFormat ?? "") + "\n";
      if (!double.IsNaN(avg))
        rangeText += Resources.Avg + ":\t" + avg.ToString(ValueModel.StrFormat ?? "");
      return rangeText;
    }

    /// <summary>
    /// Fills the GraphSubtitle resource format with the start date, the end date and the rounded
    /// span.
    /// </summary>
    private string GetSubTitle(double start, double end)
    {
      return string.Format(Resources.GraphSubtitle, DateTimeAxis.ToDateTime(start), DateTimeAxis.ToDateTime(end), GetSpan(start, end));
    }

    public void RangeMouseMove(object sender, OxyMouseEventArgs e)
    {
    }

    /// <summary>
    /// Ends the drag highlight from RangeMouseDown by setting both lines back to thickness 1.
    /// </summary>
    public void RangeMouseUp(object sender, OxyMouseEventArgs e)
    {
      StartLine.StrokeThickness = 1;
      EndLine.StrokeThickness = 1;
      _model.InvalidatePlot(false);
      e.Handled = true;
    }

    /// <summary>
    /// Dragging a line works only when no Alt-click range is half done. Clearing
    /// SingleTextAnnotation lets the label be rebuilt while dragging.
    /// </summary>
    public void StartLineMouseDown(object sender, OxyMouseDownEventArgs e)
    {
      if (double.IsNaN(_startX))
      {
        if (e.ChangedButton == OxyMouseButton.Left)
        {
          SingleTextAnnotation = null;
          StartLine.StrokeThickness = 5;
          _model.InvalidatePlot(false);
          e.Handled = true;
        }
      }
    }

    public void StartLineMouseMove(object sender, OxyMouseEventArgs e)
    {
      if (double.IsNaN(_startX))
      {
        // The date is snapped to the nearest sample, so the line jumps from sample to sample and
        // _firstDateRangeAvg always holds a real sample date.
        var date = GetDefaultPositionX(e);
        _firstDateValueIndex = GetDateValueIndex(ref date) ?? _firstDateValueIndex;
        _firstDateRangeAvg = date;
        StartLine.X = DateTimeAxis.ToDouble(date);
        // Keeps the rectangle between the two lines when the start line is dragged past the end
        // line; the rectangle edge facing EndLine is reset to EndLine.X.
        if (EndLine.X > StartLine.X)
        {
          Range.MinimumX = DateTimeAxis.ToDouble(date);
          if (Range.MaximumX != EndLine.X)
            Range.MaximumX = EndLine.X;
        }
        else
        {
          Range.MaximumX = DateTimeAxis.ToDouble(date);
          if (Range.MinimumX != EndLine.X)
            Range.MinimumX = EndLine.X;
        }
        RangeChanged?.Invoke(DateTimeAxis.ToDateTime(Range.MinimumX), DateTimeAxis.ToDateTime(Range.MaximumX));
        // The statistics and annotations are recomputed on every move, so the labels follow the
        // drag.
        if (GetAverageOfSeries(out double average, out double min, out double max))
          SetAnnotations(average, min, max);
        _model.InvalidatePlot(false);
        e.Handled = true;
      }
    }

    public void StartLineMouseUp(object sender, OxyMouseEventArgs e)
    {
      StartLine.StrokeThickness = 1;
      _model.InvalidatePlot(false);
      e.Handled = true;
    }

    public void EndLineMouseDown(object sender, OxyMouseDownEventArgs e)
    {
      if (double.IsNaN(_startX))
      {
        if (e.ChangedButton == OxyMouseButton.Left)
        {
          SingleTextAnnotation = null;
          EndLine.StrokeThickness = 5;
          _model.InvalidatePlot(false);
          e.Handled = true;
        }
      }
    }

    public void EndLineMouseMove(object sender, OxyMouseEventArgs e)
    {
      if (double.IsNaN(_startX))
      {
        // Mirrors StartLineMouseMove for the end line, updating _lastDateValueIndex and keeping
        // the rectangle anchored at StartLine.X.
        var date = GetDefaultPositionX(e);
        _lastDateValueIndex = GetDateValueIndex(ref date) ?? _lastDateValueIndex;
        _lastDateRangeAvg = date;
        EndLine.X = DateTimeAxis.ToDouble(date);
        if (EndLine.X > StartLine.X)
        {
          Range.MaximumX = DateTimeAxis.ToDouble(date);
          if (Range.MinimumX != StartLine.X)
            Range.MinimumX = StartLine.X;
        }
        else
        {
          Range.MinimumX = DateTimeAxis.ToDouble(date);
          if (Range.MaximumX != StartLine.X)
            Range.MaximumX = StartLine.X;
        }
        RangeChanged?.Invoke(DateTimeAxis.ToDateTime(Range.MinimumX), DateTimeAxis.ToDateTime(Range.MaximumX));
        if (GetAverageOfSeries(out double average, out double min, out double max))
          SetAnnotations(average, min, max);
        _model.InvalidatePlot(false);
        e.Handled = true;
      }
    }

    public void EndLineMouseUp(object sender, OxyMouseEventArgs e)
    {
      EndLine.StrokeThickness = 1;
      _model.InvalidatePlot(false);
      e.Handled = true;
    }

    /// <summary>
    /// Skipped when the range is collapsed to 0, as after ResetAnnotations. The label is placed 3.5
    /// minor steps above the value axis minimum and one fifth of an X minor step right of the range
    /// end. When the range end is within 0.00005 of the X axis maximum, it moves half a minor step
    /// left of the end so it stays inside the plot.
    /// </summary>
    internal void SetRangeTextPosition()
    {
      if (Range?.MaximumX > 0)
      {
        double x = 0;
        double y = 0;
        y = this.Axis.ActualMinimum + (this.Axis.ActualMinorStep * 3.5);
        x = (Range.MaximumX +(Series[0].XAxis.ActualMinorStep / 5));
        if (Series[0].XAxis.ActualMaximum - Range.MaximumX < 0.00005)
          x = Range.MaximumX - Series[0].XAxis.ActualMinorStep / 2;
        TextAnnotation.TextPosition = new DataPoint(x, y);
        TextAnnotation.TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left; ;
      }
    }


    /// <summary>
    /// Series[0] and Series[1] pass through the Select mapping, so a Normal series becomes
    /// Highlighted and any other becomes Background.
    /// </summary>
    public void SelectModel()
    {
      this.Series[0].StrokeThickness = Select(this.Series[0].StrokeThickness);
      this.Series[1].StrokeThickness = Select(this.Series[1].StrokeThickness);
      IsSelected = true;
      UpdateProperties();
    }

    /// <summary>
    /// Deselecting also clears the range annotations; the plot is redrawn only when the caller asks
    /// for it.
    /// </summary>
    public void UnSelectModel(bool invalidatePlot = false)
    {
      this.Series[0].StrokeThickness = UnSelect(this.Series[0].StrokeThickness);
      this.Series[1].StrokeThickness = UnSelect(this.Series[1].StrokeThickness);
      ResetAnnotations();
      IsSelected = false;
      UpdateProperties();
      if (invalidatePlot)
        _model.InvalidatePlot(false);
    }

    /// <summary>
    /// Notifies the bindings and reevaluates both commands' CanExecute, because those depend on
    /// IsSelected and on the series thicknesses.
    /// </summary>
    private void UpdateProperties()
    {
      RaisePropertyChanged(nameof(IsAverageVisible));
      RaisePropertyChanged(nameof(IsAverageSelected));
      RaisePropertyChanged(nameof(IsSelected));
      ToggleAvgLineVisibilityCommand?.RaiseCanExecuteChanged();
      ToggleAvgLineThicknessCommand?.RaiseCanExecuteChanged();
    }

    #endregion //event

    #region properties//#################

    public bool IsSelected { get; private set; }

    /// <summary>
    /// A new command is built on each get; it recentres the absolute min/max lines on the value's
    /// average and redraws with data update.
    /// </summary>
    public RelayCommand CenterSerieCommand => new RelayCommand(() =>
    {
      AbsoluteMinMax.CenterLine(ValueModel.AvgValue);
      _model?.InvalidatePlot(true);
    });
    
    public bool IsAverageAvailable => SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable;

    /// <summary>
    /// False while Series is unset or has only one entry.
    /// </summary>
    public bool IsAverageVisible => Series?.Count > 1 ? Series[1].IsVisible : false;
    
    /// <summary>
    /// Created once and cached. It toggles the visibility of Series[1] and then sets thicknesses:
    /// when selected, Series[0] is Highlighted and Series[1] Normal; otherwise Series[0] is Normal
    /// and Series[1] Background. It is enabled only with two or more series.
    /// </summary>
    public RelayCommand ToggleAvgLineVisibilityCommand => _toggleAvgLineVisibilityCommand 
      ?? (_toggleAvgLineVisibilityCommand = new RelayCommand(()=>
      {
        lock (_model.SyncRoot)
        { 
          Series[1].IsVisible = !Series[1].IsVisible;
          if (IsSelected)
          {
            if (!IsAverageVisible)
              HighlightLiveValues();
            else
            {
              Series[0].StrokeThickness = (int)SelectionState.Highlighted; Series[1].StrokeThickness = (int)SelectionState.Normal;
            }
          }
          else
          {
            Series[0].StrokeThickness = (int)SelectionState.Normal; Series[1].StrokeThickness = (int)SelectionState.Background;
          }
          RaisePropertyChanged(nameof(IsAverageVisible));
          _model.InvalidatePlot(false);
        }
      },()=> Series.Count > 1));
    
    /// <summary>
    /// Reports whether Series[1] currently has the Highlighted thickness.
    /// </summary>
    public bool IsAverageSelected => Series.Count > 1 ? Series[1].StrokeThickness == (int)SelectionState.Highlighted : false;
    
    /// <summary>
    /// Moves the highlight between Series[0] and Series[1]. Series[1] is made visible first if it
    /// was hidden, and nothing changes if neither series is highlighted. It is enabled only when
    /// selected with at least two series.
    /// </summary>
    public RelayCommand ToggleAvgLineThicknessCommand => _toggleAvgLineThicknessCommand 
      ?? (_toggleAvgLineThicknessCommand = new RelayCommand(() =>
      {
        if (IsAverageSelected)
          HighlightLiveValues();
        else if (Series[0].StrokeThickness == (int)SelectionState.Highlighted)
        {
          if (!IsAverageVisible)
          {
            Series[1].IsVisible = !Series[1].IsVisible;
            RaisePropertyChanged(nameof(IsAverageVisible));
          }
          HighlightAverageValues();
        }
      },()=> Series.Count > 1 && IsSelected));
    
    public Action<DateTime, DateTime> RangeChanged { get; internal set; }

    /// <summary>
    /// Both Highlight methods set the thicknesses under SyncRoot, so rendering does not see a
    /// half-changed pair, and then notify IsAverageSelected.
    /// </summary>
    private void HighlightLiveValues()
    {
      lock (_model.SyncRoot)
      {
        this.Series[0].StrokeThickness = (int)SelectionState.Highlighted; this.Series[1].StrokeThickness = (int)SelectionState.Normal;
        RaisePropertyChanged(nameof(IsAverageSelected));
        _model.InvalidatePlot(false);
      }
    }

    private void HighlightAverageValues()
    {
      lock (_model.SyncRoot)
      {
        this.Series[0].StrokeThickness = (int)SelectionState.Normal; this.Series[1].StrokeThickness = (int)SelectionState.Highlighted;
        RaisePropertyChanged(nameof(IsAverageSelected));
        _model.InvalidatePlot(false);
      }
    }


    public Color SelectColor
    {
      // Until a colour is set, the getter falls back to the first series' colour and caches it in
      // _selectedColor.
      get { return _selectedColor = _selectedColor != default(Color) ? _selectedColor : Series[0].Color.ToColor(); }
      set
      {
        // Set returns true only for a new value; the recolouring task is started and not awaited.
        if (Set(ref _selectedColor, value))
        {
          SetModelColorsAsync();
        }
      }
    }

    private Task SetModelColorsAsync() {
      
     return Task.Run(() =>
      {
        Series[0].Color = _selectedColor.ToOxyColor();
        Series[1].Color = _selectedColor.ToOxyColor();
        // Axis colours that are still Black (title, axis line) or Automatic (text) are kept; only
        // colours already set to something else follow the new colour.
        Axis.TitleColor = !Axis.TitleColor.Equals(OxyColors.Black) ? _selectedColor.ToOxyColor() : Axis.TitleColor;
        Axis.TextColor = !Axis.TextColor.Equals(OxyColors.Automatic) ? _selectedColor.ToOxyColor() : Axis.TextColor;
        Axis.AxislineColor = !Axis.AxislineColor.Equals(OxyColors.Black) ? _selectedColor.ToOxyColor() : Axis.AxislineColor;
        lock (_model.SyncRoot)
        {
          _model.InvalidatePlot(false);
        }
        // Saves the new ARGB value in the settings array at the index held in Series[0].Tag, so
        // the colour is kept for later runs.
        Settings.Default.Argbs[(int)Series[0].Tag] = Series[0].Color.ToArgb();
        Settings.Default.Save();
      });
    }
    #endregion //properties
  }
}
