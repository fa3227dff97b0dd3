/*
 * Holds one measured quantity: its raw samples with dates, a running average series, the lowest
 * and highest values seen, and their display texts. UpdateValue handles live input. AddValue
 * stores the sample, feeds the min/max tracker and the sliding average window, then appends the
 * window's average to AverageList, and both texts are refreshed. InsertValues and ResetValues
 * replace history in bulk, and Reset clears everything. Min/max updates run on a worker task under
 * _minMaxLock, and a generation counter lets Reset discard updates still pending. Name and unit
 * come from the XML resource tables at construction.
 */
using ClientModels.Interfaces;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Tools.Helper;

namespace DadexModels.Model
{
    public class MeasurementValueModel : GalaSoft.MvvmLight.ObservableObject, IMeasureValue, ISelection
    {
        /// <summary>
        /// "---" is the placeholder text until a value is formatted and again after Reset; the same
        /// holds for the two fields below.
        /// </summary>
        protected string _formatedValueRing = "---";
        private string _name;
        private string _unit;
        private double _minValue;
        private double _maxValue;
        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;
        /// <summary>
        /// Sliding window of the latest samples behind GetAverage, at most SettingsModel.AvgPoints
        /// long.
        /// </summary>
        private Queue<double> _avgQueue = new Queue<double>();
        /// <summary>
        /// Window filled by ResetValues while replaying a series; it becomes _avgQueue when the
        /// replay ends.
        /// </summary>
        private Queue<double> _avgTempQueue = new Queue<double>();
        /// <summary>
        /// True until the first value after construction or Reset; that value first sets min and
        /// max to NaN so old bounds don't survive.
        /// </summary>
        private bool _setFirst = true;
        private readonly object _minMaxLock = new object();
        /// <summary>
        /// Incremented by Reset; a min/max task started under an older generation drops its value.
        /// </summary>
        private int _minMaxGeneration;

        protected string _formatedValue = "---";
        protected string _formatedValueAvg = "---";

        public MeasurementValueModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader, XmlResourceLoader<MeasureData> measureLoader)
        {
            Repo = repo;
            MeasurementID = measurementID;
            SetNameAndUnitWith(unitLoader, measureLoader);
        }

        public IClientRepository Repo { get; }

        public bool IsAddItem => false;

        public bool IsUnitAvailable => Unit != null && Unit.Length > 0;

        public MeasurementID32 MeasurementID { get; private set; }

        public int ValueID => (int)MeasurementID.MeasurementID;

        public virtual void UpdateValue(double value, DateTime date)
        {
            // The sample enters the window first, so the average appended below already includes
            // it; both entries share the same date.
            AddValue(value, date);
            SetFormatedValue(value);
            var avg = GetAverage();
            AddAverage(avg, date);
            SetFormatedValueAvg(avg);

            // The first and last dates depend on ValueList, which just grew.
            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }

        public virtual void AddValue(double value, DateTime date)
        {
            AddToMinMax(value.ToDoubleOrNan());
            ValueList.Add(new DateValue(date, value.ToDoubleOrNan()));
            AddToAverageQueue(_avgQueue, value);
        }

        internal void InsertValues(List<DateValue> dateValues)
        {
            // Replaces the series with a new collection built from the given list; nothing is
            // appended.
            ValueList = new ObservableCollection<DateValue>(dateValues);
            RaisePropertyChanged(nameof(ValueList));

            try
            {
                // Max and Min throw when no non-NaN value exists (empty list or all NaN), and the
                // catch then sets both bounds to NaN.
                MaxValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Max(dv => dv.Value);
                MinValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Min(dv => dv.Value);
            }
            catch
            {
                MaxValue = MinValue = double.NaN;
            }

            // Clearing the flag keeps the next live value from resetting the bounds just computed
            // here.
            lock (_minMaxLock)
            {
                _setFirst = false;
            }

            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }

        /// <summary>
        /// Widens min and max by one value. The first value after Reset first clears both to NaN,
        /// so it then becomes min and max itself. Example: bounds 2 and 5 with value 7 give min 2,
        /// max 7; a NaN value leaves them unchanged.
        /// </summary>
        private async void AddToMinMax(double value)
        {
            int generation;
            lock (_minMaxLock)
            {
                if (_setFirst)
                {
                    MaxValue = MinValue = double.NaN;
                    _setFirst = false;
                }
                // Captured so the worker can tell whether Reset ran in between.
                generation = _minMaxGeneration;
            }

            await Task.Run(() =>
            {
                lock (_minMaxLock)
                {
                    if (generation == _minMaxGeneration && !double.IsNaN(value))
                    {
                        // A NaN bound means nothing has been recorded yet, so the value is taken
                        // as it is.
                        var min = !double.IsNaN(MinValue) ? Math.Min(MinValue, value) : value;
                        if (min != MinValue)
                            MinValue = min;

                        var max = !double.IsNaN(MaxValue) ? Math.Max(MaxValue, value) : value;
                        if (max != MaxValue)
                            MaxValue = max;
                    }
                }
            });

            // Raised after the worker finishes, whether or not the bounds changed.
            RaisePropertyChanged(nameof(IsMinMaxAvailable));
        }

        private void AddToAverageQueue(Queue<double> avgQueue, double value)
        {
            // Keeps at most AvgPoints entries by dropping the oldest. Example: AvgPoints 3 and
            // values 1, 2, 3, 4 leave 2, 3, 4 with average 3. Only one entry is dropped per call,
            // so a lowered AvgPoints shrinks the window one value at a time.
            avgQueue.Enqueue(value);
            var settingsModel = ClientModels.Models.SettingsModel.GetInstance(Repo);
            if (avgQueue.Count > settingsModel.AvgPoints)
                avgQueue.Dequeue();
        }

        public virtual void AddAverage(double value, DateTime date)
        {
            AverageList.Add(new DateValue(date, value.ToDoubleOrNan()));
        }

        public double GetAverage()
        {
            // NaN when averaging is off in the settings or the window is empty.
            if (ClientModels.Models.SettingsModel.GetInstance(Repo).AvgPointsAvailable)
            {
                return _avgQueue.Count > 0 ? _avgQueue.Average() : double.NaN;
            }

            return double.NaN;
        }

        public double GetTempAverage()
        {
            if (ClientModels.Models.SettingsModel.GetInstance(Repo).AvgPointsAvailable)
            {
                return _avgTempQueue.Count > 0 ? _avgTempQueue.Average() : double.NaN;
            }

            return double.NaN;
        }

        public void MakeFormatedValue()
        {
            // Rebuilds both display texts from the last raw value and the last average; an empty
            // list leaves its text unchanged.
            if (ValueList.Count > 0)
            {
                var val = ValueList.Last();
                SetFormatedValue(val.Value);
            }

            if (AverageList.Count > 0)
            {
                var val = AverageList.Last();
                SetFormatedValueAvg(val.Value);
            }
        }

        public virtual void ResetValues(List<DateValue> valueList)
        {
            lock (this)
            {
                AverageList = new ObservableCollection<DateValue>();
                _avgTempQueue = new Queue<double>();
            }

            // Replays the series through a fresh window, so each entry gets the average of the
            // AvgPoints values ending at it. With AvgPoints 2 and values 4, 6, 8 the averages are
            // 4, 5, 7.
            foreach (var value in valueList)
            {
                AddToAverageQueue(_avgTempQueue, value.Value);
                AddAverage(GetTempAverage(), value.Date);
            }

            // The replay window becomes the live window, so later live values continue from the
            // end of the given series.
            _avgQueue = _avgTempQueue;

            MakeFormatedValue();
        }


        public virtual string FormatedValue
        {
            get => _formatedValue;
            protected set => Set(ref _formatedValue, value);
        }

        /// <summary>
        /// The getter returns _formatedValueRing, which is set separately from _formatedValue.
        /// </summary>
        public string FormatedValueRing
        {
            get => _formatedValueRing;
            protected set => Set(ref _formatedValueRing, value);
        }

        public virtual string FormatedValueAvg
        {
            get => _formatedValueAvg;
            protected set => Set(ref _formatedValueAvg, value);
        }

        public string Name
        {
            get => _name;
            protected set => Set(ref _name, value);
        }

        public string Unit
        {
            get => _unit;
            protected set => Set(ref _unit, value);
        }

        public virtual double MinValue
        {
            get => _minValue;
            protected set
            {
                if (Set(ref _minValue, value))
                    RaisePropertyChanged(nameof(FormatedMinValue));
            }
        }

        public virtual double MaxValue
        {
            get => _maxValue;
            protected set
            {
                if (Set(ref _maxValue, value))
                    RaisePropertyChanged(nameof(FormatedMaxValue));
            }
        }

        /// <summary>
        /// False if either bound is NaN or both bounds give the same text at Digits places, for
        /// example while all values so far are equal.
        /// </summary>
        public virtual bool IsMinMaxAvailable => !double.IsNaN(MinValue) && !double.IsNaN(MaxValue) && string.Compare(FormatedMinValue, FormatedMaxValue) != 0;

        public string FormatedMinValue => FormatHelper.ToStringWithDigits(MinValue, Digits);

        public string FormatedMaxValue => FormatHelper.ToStringWithDigits(MaxValue, Digits);

        /// <summary>
        /// Mean over the whole raw series; a NaN entry makes it NaN, and an empty list gives NaN.
        /// </summary>
        public double AvgValue => (ValueList?.Count > 0) ? ValueList.Select(vl => vl.Value).Average() : double.NaN;

        public void SetNameAndUnitWith(XmlResourceLoader<UnitData> unitLoader, XmlResourceLoader<MeasureData> measureLoader)
        {
            int measureID = (int)MeasurementID.MeasurementID;
            // The name is matched by ValueID, and "???" marks an ID missing from the table.
            Name = measureLoader.XMLFields.Measurement.FirstOrDefault(n => n.ValueID.Equals(measureID))?.Name ?? "???";

            var unitID = (int)MeasurementID.UnitID;
            Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.ValueID.Equals(unitID))?.Name ?? "???";

            // May overwrite the unit just found.
            UpdateUnit(unitLoader, ClientModels.Models.SettingsModel.GetInstance(Repo));
        }

        public virtual bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, ClientModels.Models.SettingsModel settingsModel)
        {
            // For a fixed unit the name is looked up by Number instead of ValueID and is null when
            // absent, and false is returned. Otherwise the unit stays as it is and true is
            // returned.
            if (MeasurementID.IsFixedUnitID)
            {
                Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals((int)MeasurementID.UnitID))?.Name;
                return false;
            }

            return true;
        }

        public virtual void UpdateO2x(int o2ref) { }

        public ObservableCollection<DateValue> ValueList
        {
            // Created on first read, so the getter never returns null.
            get => _valueList ?? (_valueList = new ObservableCollection<DateValue>());
            set => Set(ref _valueList, value);
        }

        public ObservableCollection<DateValue> AverageList
        {
            get => _averageList ?? (_averageList = new ObservableCollection<DateValue>());
            private set => Set(ref _averageList, value);
        }

        public virtual IList<DateValue> GetValueList => ValueList;

        public virtual IList<DateValue> GetAverageList => AverageList;

        public virtual uint Digits => MeasurementID.DecimalPlaces;

        /// <summary>
        /// Empty when there are no samples; otherwise 16 bytes: the last value as a double followed
        /// by its date's tick count, in the platform's byte order.
        /// </summary>
        public virtual List<byte> GetDataForBlob()
        {
            List<byte> res = new List<byte>();

            if (ValueList.Count > 0)
            {
                var val = ValueList.Last();
                res.AddRange(BitConverter.GetBytes(val.Value));
                res.AddRange(BitConverter.GetBytes(val.Date.Ticks));
            }

            return res;
        }

        /// <summary>
        /// First minus last, each rounded to Digits beforehand; "---" when there are no samples.
        /// </summary>
        public string FormatedDiffValue => (ValueList?.Count > 0) ? GetFormatedValue(Math.Round(ValueList.First().Value, (int)Digits) - Math.Round(ValueList.Last().Value, (int)Digits), Digits) : "---";

        public virtual void Reset()
        {
            ValueList = new ObservableCollection<DateValue>();
            AverageList = new ObservableCollection<DateValue>();
            _avgQueue = new Queue<double>();
            FormatedValue = "---";
            FormatedValueAvg = "---";
            FormatedValueRing = "---";
            // The flag makes the next value reset the bounds, and the new generation makes pending
            // min/max tasks ignore their values.
            lock (_minMaxLock)
            {
                _setFirst = true;
                _minMaxGeneration++;
            }
        }

        /// <summary>
        /// Default DateTime when there are no samples; GetLastDate falls back to the current time
        /// instead.
        /// </summary>
        public DateTime GetFirstDate => (ValueList.Count > 0) ? ValueList.First().Date : default(DateTime);

        public DateTime GetLastDate => (ValueList.Count > 0) ? ValueList.Last().Date : DateTime.Now;

        /// <summary>
        /// Any exception from formatting yields "---"; the single-argument overload below lets
        /// exceptions through.
        /// </summary>
        public virtual string GetFormatedValue(double value, uint digits)
        {
            try
            {
                return value.ToStringWithDigits(digits);
            }
            catch (Exception)
            {
                return "---";
            }
        }

        public virtual string GetFormatedValue(double value)
        {
            return value.ToStringWithDigits(Digits);
        }

        protected virtual void SetFormatedValue(double value)
        {
            FormatedValue = GetFormatedValue(value, Digits);

            // For MeasurementID 20 the ring text shows two decimals; for every other ID it repeats
            // FormatedValue.
            FormatedValueRing = (MeasurementID.MeasurementID == 20) ? GetFormatedValue(value, 2) : FormatedValue;
        }

        protected virtual void SetFormatedValueAvg(double value)
        {
            FormatedValueAvg = GetFormatedValue(value, Digits);
        }

        public bool IsO2RefValue()
        {
            // A null Name counts as false.
            return Name?.Contains("/x%O2") ?? false;
        }

        public virtual string StrFormat => FormatHelper.GetStringFormat(Digits);

        public virtual double DiffStartEnd
        {
            // Last minus first of GetValueList, each rounded to Digits. With Digits 2, the values
            // 1.234 and then 1.567 give 1.57 - 1.23 = 0.34. NaN when empty.
            get => ValueList.Count > 0 ? Math.Round(GetValueList.Last().Value, (int)Digits) - Math.Round(GetValueList.First().Value, (int)Digits) : double.NaN;
        }
    }
}
