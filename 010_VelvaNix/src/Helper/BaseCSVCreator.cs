/*
 * Builds a CSV export of measurement values and returns it as a UTF-8 stream with byte order mark.
 * GetDataStream stores the four export options and then calls the steps in a fixed order. First
 * the subclass's MakeMeasureValues chooses the values and fills the site, program, fuel and
 * reference strings. Then MakeDateTextList turns the values into rows of formatted cells,
 * AddHeader writes the title line, and the subclass's AddData writes the data lines. Cells collect
 * in _lineList and are flushed as one line by AddLineListToString; header helpers and row helpers
 * must add columns in matching order for the columns to line up.
 */
using CommandCommunication.Debugging;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Interface;
using VelvaNix.Extension;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VelvaNix.Helper
{
    public abstract class BaseCSVCreator
    {
        protected bool _allData;
        protected bool _selectedValues;
        protected bool _selectedRange;
        protected bool _combineDateAndTimeField;

        /// <summary>
        /// Accumulates the whole CSV text, which GetDataStream encodes at the end.
        /// </summary>
        protected StringBuilder _csvStringBuilder = new StringBuilder();
        protected IList<string> _lineList;

        protected IList<IMeasureValue> _measureValues;

        /// <summary>
        /// One inner list per output row, each holding one formatted cell per value column in
        /// _measureValues order.
        /// </summary>
        protected List<List<DateText>> _dateTextList;

        protected string _anlagenNr;
        protected string _anlagen2Z;
        protected string _program;
        protected string _fuelName;
        protected string _co2maxValue;
        protected string _o2RefValue;

        /// <summary>
        /// Default field separator, which subclasses may replace in their constructor; it also
        /// decides how DateText rewrites decimal marks.
        /// </summary>
        protected string _commaSeparator = Tools.Helper.FormatHelper.GetCommaSeparator();

        /// <summary>
        /// When set, value ID 70 is written as three columns (start, end, difference), but only in
        /// last-value mode; see AddMeasureValuesToHeader and AddLastValue.
        /// </summary>
        protected bool _isTRGI = false;

        protected abstract void AddData();
        protected abstract void MakeMeasureValues();
        /// <summary>
        /// Writes the collected cells as one line with the separator only between cells, so
        /// ["A","B","C"] with ";" becomes "A;B;C". It needs _lineList to have been created by
        /// AddHeader, and replaces it afterwards so the next line starts empty.
        /// </summary>
        protected void AddLineListToString()
        {
            bool active = false;
            foreach (var a in _lineList)
            {
                if (active)
                {
                    _csvStringBuilder.Append(_commaSeparator);
                }
                else
                {
                    active = true;
                }
                _csvStringBuilder.Append(a);
            }
            _csvStringBuilder.AppendLine();
            _lineList = new List<string>();
        }

        /// <summary>
        /// Separate mode gives Date and Time columns, plus a third Time 2 column when any cell
        /// carries a second date.
        /// </summary>
        protected void AddDateToHeader()
        {
            if (_combineDateAndTimeField)
            {
                _lineList.Add(Resources.Date);
            }
            else
            {
                _lineList.Add(Resources.Date);
                _lineList.Add(Resources.Time);

                if (_dateTextList.Any(item => item.Any(dt => dt.Date2 != null)))
                    _lineList.Add(Resources.Time + " 2");
            }
        }

        protected void AddAnlageToHeader()
        {
            _lineList.Add(Resources.CSVSiteNo);
            _lineList.Add(Resources.CSVSite2ndRow);
        }

        protected void AddProgramAndFuelToHeader()
        {
            _lineList.Add(Resources.CSVProgram);
            _lineList.Add(Resources.CSVFuel);
        }

        /// <summary>
        /// Adds both columns only when both strings are non-empty; the subclass's row writer uses
        /// the same test, so header and rows match.
        /// </summary>
        protected void AddCO2maxAndO2RefToHeader()
        {
            if (!string.IsNullOrEmpty(_co2maxValue) && !string.IsNullOrEmpty(_o2RefValue))
            {
                _lineList.Add(Resources.CO2max + " [%]");
                _lineList.Add(Resources.O2Ref + " [%]");
            }
        }

        protected void AddAnlagenInfo()
        {
            _lineList.Add(_anlagenNr);
            _lineList.Add(_anlagen2Z);
        }

        protected void AddProgramAndFuelInfo()
        {
            _lineList.Add(_program);
            _lineList.Add(_fuelName);
        }

        /// <summary>
        /// With isTrgi, ID 70 gets Start, End and Diff columns, matching the three cells from
        /// AddStartEndDiffValues. Every other value gets one column, with the unit in brackets when
        /// it is not null.
        /// </summary>
        protected virtual void AddValueToHeader(IMeasureValue value, bool isTrgi = false)
        {
            if (value != null)
            {
                switch (value.ValueID)
                {
                    case 70:
                        if (isTrgi)
                        {
                            _lineList.Add(value.Name + " Start [" + value.Unit + "]");
                            _lineList.Add(value.Name + " End [" + value.Unit + "]");
                            _lineList.Add(value.Name + " Diff [" + value.Unit + "]");
                        }
                        else
                        {
                            _lineList.Add(value.Name + (value.Unit != null ? " [" + value.Unit + "]" : ""));
                        }
                        break;
                    default:
                        _lineList.Add(value.Name + (value.Unit != null ? " [" + value.Unit + "]" : ""));
                        break;
                }
            }
        }

        protected void AddMeasureValuesToHeader()
        {
            foreach (var a in _measureValues)
            {
                // The three-column layout applies only when exporting the last value, since
                // all-data mode writes one cell per value.
                AddValueToHeader(a, _isTRGI && !_allData);
            }
        }

        /// <summary>
        /// Starts a new cell list; overrides call this first and then add their columns.
        /// </summary>
        protected virtual void AddHeader()
        {
            _lineList = new List<string>();
        }

        /// <summary>
        /// Returns row i, creating it when i is one past the end; callers ask for i = 0, 1, 2 in
        /// turn, so each call adds at most one row. If the first value has 3 samples and the second
        /// 5, the first creates rows 0–2, and the second appends to them and creates rows 3 and 4.
        /// Rows are matched by sample position, not by date.
        /// </summary>
        private List<DateText> GetDateTextList(int i)
        {
            if (_dateTextList.Count - 1 < i)
            {
                _dateTextList.Add(new List<DateText>());
                return _dateTextList.LastOrDefault();
            }
            else
                return _dateTextList[i];
        }

        /// <summary>
        /// Runs on the thread pool and fills one row per sample index, column by column; with the
        /// range option each value list is first cut to the graph's visible range.
        /// </summary>
        private Task AddAllValues()
        {
            return Task.Run(() =>
            {
                foreach (var prop in _measureValues)
                {
                    IList<DateValue> valueList = _selectedRange ? GetValueListRange(prop.GetValueList) : prop.GetValueList;

                    for (int i = 0; i < valueList.Count; i++)
                    {
                        List<DateText> dateTextList = GetDateTextList(i);

                        var dateText = new DateText(valueList[i], _commaSeparator, prop.GetFormatedValue);
                        dateTextList.Add(dateText);
                    }
                }
            });
        }

        /// <summary>
        /// Produces a single row with the newest sample of each value. In TRGI mode ID 70
        /// contributes the three start/end/diff cells instead, and continue skips its normal cell.
        /// </summary>
        private Task AddLastValue()
        {
            return Task.Run(() =>
            {
                List<DateText> dateTextList = new List<DateText>();

                foreach (var i in _measureValues)
                {
                    switch (i.ValueID)
                    {
                        case 70:
                            if (_isTRGI)
                            {
                                dateTextList.AddRange(AddStartEndDiffValues(i));
                                continue;
                            }
                            break;
                    }
                    var dateText = new DateText(i.GetValueList.Last(), _commaSeparator, i.GetFormatedValue);
                    dateTextList.Add(dateText);
                }
                _dateTextList.Add(dateTextList);
            });
        }

        /// <summary>
        /// Dates all three cells with the newest sample, or with sample i when i is given. Start
        /// and end are the list's first and last values, NaN when it is empty, and the third cell
        /// is the value's DiffStartEnd.
        /// </summary>
        private List<DateText> AddStartEndDiffValues(IMeasureValue value, int i = -1)
        {
            var date = i == -1 ? value.GetValueList.Last().Date : value.GetValueList[i].Date;

            var listDateValue = new List<DateText>
            {
                new DateText(date, (value.GetValueList.Count>0) ? value.GetValueList.First().Value : double.NaN, _commaSeparator, value.GetFormatedValue),
                new DateText(date, (value.GetValueList.Count>0) ? value.GetValueList.Last().Value : double.NaN, _commaSeparator, value.GetFormatedValue),
                new DateText(date, value.DiffStartEnd, _commaSeparator, value.GetFormatedValue)
            };

            return listDateValue;
        }

        /// <summary>
        /// Replaces the rows on every call and picks all-data or last-value mode from _allData.
        /// </summary>
        private Task MakeDateTextList()
        {
            _dateTextList = new List<List<DateText>>();
            return _allData ? AddAllValues() : AddLastValue();
        }

        protected void AddDateAndTime(DateTime date)
        {
            if (_combineDateAndTimeField)
            {
                // Rounded to the nearest second and written with the "G" pattern, the current
                // culture's short date plus long time.
                _lineList.Add(date.Round(TimeSpan.FromSeconds(1)).ToString("G"));
            }
            else
            {
                _lineList.Add(date.ToShortDateString());

                // test => remove from milliseconds
                _lineList.Add(date.Round(TimeSpan.FromSeconds(1)).ToLongTimeString());
            }
        }

        /// <summary>
        /// A null list adds nothing; otherwise one cell per DateText is added, in list order.
        /// </summary>
        protected void AddValuesFrom(List<DateText> listDateValue)
        {
            if (listDateValue != null)
            {
                foreach (var a in listDateValue)
                {
                    _lineList.Add(a.Text);
                }
            }
        }

        public async Task<System.IO.Stream> GetDataStream(bool allData, bool selectedValues, bool selectedRange, bool combineDateAndTimeField)
        {
            _allData = allData;
            _selectedValues = selectedValues;
            _selectedRange = selectedRange;
            _combineDateAndTimeField = combineDateAndTimeField;

            MakeMeasureValues();
            await MakeDateTextList();
            AddHeader();
            AddData();
            // The UTF-8 preamble is prepended because GetBytes does not emit it.
            var data = Encoding.UTF8.GetBytes(_csvStringBuilder.ToString());
            var result = Encoding.UTF8.GetPreamble().Concat(data).ToArray();

            return new System.IO.MemoryStream(result);
        }

        /// <summary>
        /// Uses the graph's current range, falling back to its full date span when either bound is
        /// unset. For each bound it takes the first sample, in list order, that is no more than
        /// half a second earlier than that bound, and it keeps the samples dated between the two.
        /// With samples at 10:00:00, :01, :02 and :03 and a range of :01 to :02, the bounds resolve
        /// to :01 and :02, and those two samples are returned.
        /// </summary>
        private IList<DateValue> GetValueListRange(IList<DateValue> valueList)
        {
            var firstDate = BaseGraphViewModel.CurrentRangeMinimum;
            var lastDate = BaseGraphViewModel.CurrentRangeMaximum;

            if (firstDate == default(DateTime) || lastDate == default(DateTime))
            {
                firstDate = BaseGraphViewModel.CurrentDateMinimum;
                lastDate = BaseGraphViewModel.CurrentDateMaximum;
            }

            var firstValue = valueList.FirstOrDefault(c => firstDate.Subtract(c.Date) <= TimeSpan.FromSeconds(0.5));
            var lastValue = valueList.FirstOrDefault(c => lastDate.Subtract(c.Date) <= TimeSpan.FromSeconds(0.5));

            return valueList.Where(c => c.Date >= firstValue.Date && c.Date <= lastValue.Date).ToList();
        }
    }
}
