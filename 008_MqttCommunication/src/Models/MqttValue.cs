/*
 * Holds one measurement as a bindable value with a timestamped history, a rolling average, min/max
 * tracking and display strings. UpdateValue sends a reading through AddValue, which converts it,
 * drops duplicate timestamps, tracks min/max, appends it and queues it for averaging. UpdateValue
 * then appends the average, formats both results and raises ValueReceived and the date
 * notifications. InsertValues replaces the history wholesale and recomputes min/max synchronously,
 * while Reset clears the tracking state so the next reading starts fresh. Subclasses supply
 * ValueList and formatting; the averaging settings come from SettingsModel through Repo, which is
 * cast to IClientRepository.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using SELROVIA.Modbus.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Tools.Helper;
using ClientModels.Interfaces;
using ClientModels.Models;

namespace MqttCommunication.Models
{
    /// <summary>
    /// Maps a raw reading to its shown value; while _convert is null, readings are used unchanged.
    /// </summary>
    public delegate double OnConvert(double value);

    public abstract class MqttValue<T> : BlobContainer, IModbusValue, IMeasureValue, ISelection
    {
        public EventHandler ValueReceived;
        protected OnConvert _convert;

        private string _name;
        private string _unit;
        private string _formatedValue;
        private string _formatedDiffValue;
        private T _value;
        private double _minValue;
        private double _maxValue;
        private readonly object _minMaxLock = new object();

        public abstract ObservableCollection<DateValue> ValueList { get; set; }

        protected MqttValue(int startAddress, int lenght, string name, string unit, IBlobRepository repo)
        {
            StartAddress = startAddress;
            Length = lenght;
            Name = name;
            Unit = unit;
            Repo = repo;
            Digits = 2;
        }

        public int StartAddress { get; set; }

        public int Length { get; set; }

        public virtual int ValueID => StartAddress;

        /// <summary>
        /// One past the last 16-bit register, so start 100 with length 2 gives 102.
        /// </summary>
        public int EndAddress => StartAddress + Length;

        public bool IsAddItem => false;

        public bool IsUnitAvailable => Unit != null && Unit.Length > 0;

        public virtual ObservableCollection<DateValue> AverageList { get; set; }

        public virtual DateTime GetFirstDate => ValueList.Count > 0 ? ValueList.First().Date : default(DateTime);

        /// <summary>
        /// An empty history yields the current time here but default(DateTime) for GetFirstDate.
        /// </summary>
        public virtual DateTime GetLastDate => ValueList.Count > 0 ? ValueList.Last().Date : DateTime.Now;

        /// <summary>
        /// Also false when min and max format to the same string at the current Digits.
        /// </summary>
        public virtual bool IsMinMaxAvailable => !double.IsNaN(MinValue) && !double.IsNaN(MaxValue) &&
                                                 string.Compare(FormatedMinValue, FormatedMaxValue) != 0;

        public IList<DateValue> GetValueList => ValueList;

        public IList<DateValue> GetAverageList => AverageList;

        public abstract void ResetValues(List<DateValue> values);

        public uint Digits { get; set; }

        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Unit
        {
            get => _unit;
            set => Set(ref _unit, value);
        }

        public string FormatedValue
        {
            get => _formatedValue;
            set => Set(ref _formatedValue, value);
        }

        public string FormatedDiffValue
        {
            get => _formatedDiffValue;
            set => Set(ref _formatedDiffValue, value);
        }

        public virtual string FormatedValueAvg
        {
            get => _formatedValueAvg;
            protected set => Set(ref _formatedValueAvg, value);
        }

        protected Queue<double> _avgQueue = new Queue<double>();
        protected Queue<double> _avgTempQueue = new Queue<double>();
        protected bool _setFirst = true;
        protected string _formatedValueAvg = "---";

        public T Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        public virtual string StrFormat => FormatHelper.GetStringFormat(Digits);
        public double MinValue
        {
            get => _minValue;
            set
            {
                if (Set(ref _minValue, value))
                    RaisePropertyChanged(nameof(FormatedMinValue));
            }
        }

        public double MaxValue
        {
            get => _maxValue;
            set
            {
                if (Set(ref _maxValue, value))
                    RaisePropertyChanged(nameof(FormatedMaxValue));
            }
        }

        /// <summary>
        /// Both ends are rounded before subtracting so the result matches the shown digits: with
        /// Digits 2, first 1.234 and last 1.239 become 1.23 and 1.24, giving about 0.01.
        /// </summary>
        public double DiffStartEnd => ValueList.Count > 0
                ? Math.Round(GetValueList.Last().Value, (int)Digits) - Math.Round(GetValueList.First().Value, (int)Digits)
                : double.NaN;

        public string FormatedMinValue => string.Format("{0:" + StrFormat + "}", MinValue);

        public string FormatedMaxValue => string.Format("{0:" + StrFormat + "}", MaxValue);

        public double AvgValue => ValueList?.Count > 0 ? ValueList.Select(vl => vl.Value).Average() : double.NaN;

        /// <summary>
        /// Two bytes per register, so Length 2 needs 4 bytes.
        /// </summary>
        public virtual int GetBlobDataLength() => Length * 2;

        public virtual void UpdateValue(double value, DateTime requestTime, DateTime? responseTime = null)
        {
            // AddValue gets the raw reading and applies _convert itself; the next line converts a
            // local copy only for formatting.
            AddValue(value, requestTime);
            value = _convert?.Invoke(value) ?? value;
            // Taken after AddValue queued this reading, so it includes it; NaN when averaging is
            // off or nothing is queued, and an average entry is appended even when AddValue
            // dropped the reading.
            double avg = GetAverage();
            AddAverage(avg, requestTime);
            FormatedValue = GetFormatedValue(value);
            FormatedValueAvg = GetFormatedValue(avg);
            ValueReceived?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }
        public abstract string GetFormatedValue(double value);

        public virtual void AddValue(double value, DateTime date)
        {
            // A reading whose timestamp is already in ValueList is dropped entirely: no min/max,
            // history or queue update.
            if(!ValueList.Any(b => DateTime.Compare(b.Date, date) == 0))
            {
                value = _convert?.Invoke(value) ?? value;
                // AddToMinMax is async void and not awaited, so MinValue and MaxValue may change
                // on a pool thread after AddValue returns.
                AddToMinMax(FormatHelper.ToDoubleOrNan(value));
                ValueList.Add(new DateValue(date, FormatHelper.ToDoubleOrNan(value)));
                AddToAverageQueue(_avgQueue, value);
            }
        }

        public virtual void AddAverage(double value, DateTime date)
        {
            AverageList.Add(new DateValue(date, FormatHelper.ToDoubleOrNan(value)));
        }

        public virtual void ReadValueFromList(List<ushort> data, DateTime requestDate, DateTime? responsedate = null)
        {
            // A register list of the wrong length is ignored; otherwise its bytes go to
            // OnBlobSuccess.
            if (data.Count != Length) return;

            var bytes = BitConverterHelper.GetBytes(data);
            OnBlobSuccess(bytes.ToList());
        }

        public abstract void MakeFormatedValue();

        /// <summary>
        /// Leaves ValueList, AverageList and FormatedValueAvg untouched; setting _setFirst makes
        /// the next reading restart min/max.
        /// </summary>
        public virtual void Reset()
        {
            FormatedValue = "---";
            MinValue = double.NaN;
            MaxValue = double.NaN;
            _avgQueue.Clear();
            _avgTempQueue.Clear();
            _setFirst = true;
        }

        private async void AddToMinMax(double value)
        {
            if (_setFirst)
            {
                // On the first reading since construction or Reset, this runs synchronously and
                // clears min and max, including any that InsertValues set.
                MaxValue = MinValue = double.NaN;
                _setFirst = false;
            }

            await Task.Run(() =>
            {
                // The lock serializes background updates; a NaN reading leaves both bounds
                // unchanged, and with min 3 and max 7 a reading of 9 moves only max to 9.
                lock (_minMaxLock)
                if (!double.IsNaN(value))
                {
                    double min = !double.IsNaN(MinValue) ? Math.Min(MinValue, value) : value;
                    if (min != MinValue) MinValue = min;

                    double max = !double.IsNaN(MaxValue) ? Math.Max(MaxValue, value) : value;
                    if (max != MaxValue) MaxValue = max;
                }
            }).ConfigureAwait(false);
        }

        protected void AddToAverageQueue(Queue<double> avgQueue, double value)
        {
            avgQueue.Enqueue(value);
            // Keeps a sliding window of the last AvgPoints readings: with AvgPoints 3, the fourth
            // enqueue drops the oldest.
            if (avgQueue.Count > SettingsModel.GetInstance((IClientRepository)Repo).AvgPoints) avgQueue.Dequeue();
        }

        protected double GetAverage()
        {
            if (!SettingsModel.GetInstance((IClientRepository)Repo).AvgPointsAvailable) return double.NaN;
            return _avgQueue?.Count > 0 ? _avgQueue.Average() : double.NaN;
        }

        protected double GetTempAverage()
        {
            if (!SettingsModel.GetInstance((IClientRepository)Repo).AvgPointsAvailable) return double.NaN;
            // Unlike GetAverage, an empty queue gives 0 here rather than NaN.
            return _avgTempQueue?.Count > 0 ? _avgTempQueue.Average() : 0d;
        }

        public void InsertValues(List<DateValue> dateValues)
        {
            // Swaps in a new collection instance, so bindings learn of it through the explicit
            // notification below.
            ValueList = new ObservableCollection<DateValue>(dateValues);
            RaisePropertyChanged(nameof(ValueList));

            try
            {
                // Max and Min throw when no non-NaN value exists, which includes an empty list;
                // the catch then sets both to NaN.
                MaxValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Max(dv => dv.Value);
                MinValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Min(dv => dv.Value);
            }
            catch
            {
                MaxValue = MinValue = double.NaN;
            }

            ValueReceived?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }
    }
}
