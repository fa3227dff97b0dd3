/*
 * Holds one Modbus reading as a range of 16-bit registers and keeps its history for display. Raw
 * register words reach ReadValueFromList, which turns them into bytes for the subclass's
 * OnBlobSuccess. Numeric samples go through UpdateValue, which appends to ValueList, tracks
 * minimum and maximum, and feeds a bounded queue whose mean goes to AverageList. Subclasses supply
 * the lists, the decoding and the text formatting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using ClientModels.Interfaces;
using ClientModels.Models;
using DatabaseClasses;
using SELROVIA.Modbus.Interfaces;
using Newtonsoft.Json;
using System.Text;
using GalaSoft.MvvmLight;
using Tools.Helper;
using SELROVIA.DADEx.Interface;

namespace SELROVIA.Modbus.Models.Values
{
    public abstract class ModbusValue<T> : BlobContainer, IModbusValue, IMeasureValue, ISelection
    {
        public int StartAddress { get; set; }
        /// <summary>
        /// Counted in 16-bit registers: ReadValueFromList wants exactly this many words, and
        /// GetBlobDataLength doubles it into bytes.
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// Optional transform applied to each incoming sample; when it is null the raw value is
        /// kept.
        /// </summary>
        protected OnConvert _convert;

        public virtual int ValueID { get { return StartAddress; } }
        /// <summary>
        /// One past the last register, e.g. start 100 with length 2 gives 102.
        /// </summary>
        public int EndAddress { get { return StartAddress + Length; } }

        public abstract ObservableCollection<DateValue> ValueList { get; set; }
        public abstract ObservableCollection<DateValue> AverageList { get; set; }
        public abstract void ResetValues(List<DateValue> values);
        public abstract string GetFormatedValue(double value);
        public abstract void MakeFormatedValue();

        public virtual DateTime GetFirstDate
        {
            get
            {
                if (ValueList.Count > 0)
                {
                    lock (_locker)
                    {
                        return ValueList.First().Date;
                    }
                }
                // With no samples the first date is DateTime's default value, while GetLastDate
                // falls back to the current time.
                return default(DateTime);
            }
        }

        public virtual DateTime GetLastDate
        {
            get
            {
                if (ValueList.Count > 0)
                {
                    lock (_locker)
                    {
                        return ValueList.Last().Date;
                    }
                }
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Needs both bounds set and their formatted texts to differ, so a range that prints the
        /// same at the current Digits counts as no range.
        /// </summary>
        public virtual bool IsMinMaxAvailable => !double.IsNaN(MinValue) && !double.IsNaN(MaxValue) && string.Compare(FormatedMinValue, FormatedMaxValue) != 0;

        public IList<DateValue> GetValueList => ValueList;
        public IList<DateValue> GetAverageList => AverageList;

        public uint Digits { get; set; }
        public bool IsAddItem => false;

        public bool IsUnitAvailable => Unit != null && Unit.Length > 0;

        private string _name;
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        private string _unit;
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                Set(ref _unit, value);
            }
        }

        private string _formatedValue;
        public string FormatedValue
        {
            get
            {
                return _formatedValue;
            }
            set
            {
                Set(ref _formatedValue, value);
            }
        }

        private string _formatedDiffValue;
        public string FormatedDiffValue
        {
            get
            {
                return _formatedDiffValue;
            }
            set
            {
                Set(ref _formatedDiffValue, value);
            }
        }

        protected object _locker = new object();
        private readonly object _minMaxLock = new object();

        protected Queue<double> _avgQueue = new Queue<double>();
        protected Queue<double> _avgTempQueue = new Queue<double>();

        protected bool _setFirst = true;
        protected string _formatedValueAvg = "---";
        public virtual string FormatedValueAvg
        {
            get
            {
                return _formatedValueAvg;
            }
            protected set
            {
                Set(ref _formatedValueAvg, value);
            }
        }
        private T _value;
        public T Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }

        public virtual string StrFormat => FormatHelper.GetStringFormat(Digits);

        private double _minValue;
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                // Set reports whether the value changed, so the formatted text notifies only on a
                // real change.
                if (Set(ref _minValue, value)) RaisePropertyChanged("FormatedMinValue");
            }
        }

        private double _maxValue;
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (Set(ref _maxValue, value)) RaisePropertyChanged("FormatedMaxValue");
            }
        }

        /// <summary>
        /// Rounds the last and first samples to Digits before subtracting, e.g. 1.234 then 2.567
        /// with Digits 2 gives 2.57 - 1.23, about 1.34; NaN when the list is empty.
        /// </summary>
        public double DiffStartEnd => ValueList.Count > 0 ? Math.Round(GetValueList.Last().Value, (int)Digits) - Math.Round((GetValueList.First().Value), (int)Digits) : double.NaN;
        public string FormatedMinValue => string.Format("{0:" + StrFormat + "}", MinValue);
        public string FormatedMaxValue => string.Format("{0:" + StrFormat + "}", MaxValue);

        /// <summary>
        /// Mean over the whole history, unlike AverageList's rolling mean; a single NaN sample
        /// makes it NaN, and a null or empty list gives NaN.
        /// </summary>
        public double AvgValue => ValueList?.Count > 0 ? ValueList.Select(vl => vl.Value).Average() : double.NaN;

        protected ModbusValue(int startAddress, int length, string name, string unit, IBlobRepository repo) : base()
        {
            StartAddress = startAddress;
            Length = length;
            Name = name;
            Unit = unit;
            Repo = repo;
            Digits = 2;
        }

        public virtual int GetBlobDataLength() => Length * 2;

        public virtual void UpdateValue(double value, DateTime requestDate, DateTime? responseDate = null)
        {
            // Storing first puts this sample into the average queue before GetAverage reads it.
            AddValue(value, requestDate, responseDate);
            // AddValue converted only its own copy, so the sample is converted again here for the
            // displayed text.
            value = _convert?.Invoke(value) ?? value;
            double ave = GetAverage();

            AddAverage(ave, requestDate);

            FormatedValue = GetFormatedValue(value);
            FormatedValueAvg = GetFormatedValue(ave);

            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }

        public virtual void AddValue(double value, DateTime requestDate, DateTime? responseDate = null)
        {
            value = _convert?.Invoke(value) ?? value;
            AddToMinMax(value.ToDoubleOrNan());
            var item = new DateValue(requestDate, value.ToDoubleOrNan());
            // The lock pairs with GetFirstDate, GetLastDate and InsertValues, which read or
            // replace ValueList under the same object.
            lock (_locker)
            {
                ValueList.Add(item);
            };
            AddToAverageQueue(_avgQueue, value);
        }

        public virtual void AddAverage(double value, DateTime date) => AverageList.Add(new DateValue(date, value.ToDoubleOrNan()));

        public virtual void ReadValueFromList(List<ushort> data, DateTime requestDate, DateTime? responseTime = null)
        {
            // A block whose word count differs from Length is dropped without decoding, e.g. three
            // words for a two-register value.
            if (data.Count != Length) return;
            var bytes = BitConverterHelper.GetBytes(data);
            // The subclass decodes the bytes; nothing in this method adds to ValueList or the
            // bounds.
            OnBlobSuccess(bytes.ToList());
        }

        public virtual void Reset()
        {
            FormatedValue = "---";
            MinValue = double.NaN;
            MaxValue = double.NaN;
            _avgQueue.Clear();
            _avgTempQueue.Clear();
            _setFirst = true;
        }

        /// <summary>
        /// This is async void and compares on a pool thread, so the bounds may update after
        /// AddValue returns.
        /// </summary>
        protected async void AddToMinMax(double value)
        {
            // Runs on the caller's thread before the await, so the reset to NaN happens before
            // this call's background comparison.
            if (_setFirst)
            {
                MaxValue = MinValue = double.NaN;
                _setFirst = false;
            }
            await Task.Run(() =>
            {
                // The lock keeps overlapping calls from racing on the read-compare-write of the
                // bounds; NaN samples are skipped, and the first real sample sets both, e.g. 5
                // then 3 gives min 3 and max 5.
                lock (_minMaxLock)
                if (!double.IsNaN(value))
                {
                    var min = !double.IsNaN(MinValue) ? Math.Min(MinValue, value) : value;
                    if (min != MinValue) MinValue = min;
                    var max = !double.IsNaN(MaxValue) ? Math.Max(MaxValue, value) : value;
                    if (max != MaxValue) MaxValue = max;
                }
            }).ConfigureAwait(false);
        }

        public void InsertValues(List<DateValue> dateValues)
        {
            lock (_locker)
            {
                ValueList = new ObservableCollection<DateValue>(dateValues);
                try
                {
                    // Bounds come only from non-NaN entries; an empty or all-NaN list makes Max
                    // throw, and the catch then sets both bounds to NaN.
                    MaxValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Max(dv => dv.Value);
                    MinValue = dateValues.Where(dv => !double.IsNaN(dv.Value)).Min(dv => dv.Value);
                }
                catch
                {
                    MaxValue = MinValue = double.NaN;
                }
            }
            RaisePropertyChanged(nameof(GetFirstDate));
            RaisePropertyChanged(nameof(GetLastDate));
        }

        protected void AddToAverageQueue(Queue<double> avgQueue, double value)
        {
            avgQueue.Enqueue(value);
            // Drops the oldest entry once the count passes AvgPoints, e.g. with AvgPoints 3 the
            // fourth sample pushes out the first; only one entry is removed per call.
            if (avgQueue.Count > SettingsModel.GetInstance((IClientRepository)Repo).AvgPoints) avgQueue.Dequeue();
        }

        protected double GetAverage()
        {
            if (SettingsModel.GetInstance((IClientRepository)Repo).AvgPointsAvailable)
            {
                return (_avgQueue?.Count() > 0) ? _avgQueue.Average() : double.NaN;
            }
            return double.NaN;
        }

        protected double GetTempAverage()
        {
            if (SettingsModel.GetInstance((IClientRepository)Repo).AvgPointsAvailable)
            {
                // Differs from GetAverage on an empty queue by returning 0 there, but still gives
                // NaN when averaging is off.
                return (_avgTempQueue?.Count() > 0) ? _avgTempQueue.Average() : 0;
            }
            return double.NaN;
        }
    }
}
