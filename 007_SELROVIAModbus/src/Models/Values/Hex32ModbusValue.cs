/*
 * Holds a signed 32-bit value read from two Modbus registers. It shows the value as eight-digit
 * hex or, when status entries are configured, as the names of the active statuses. Register frames
 * enter through ReadValueFromList and stored blob records through OnBlobSuccess. Both end in
 * UpdateValue, which lets each status entry check the raw number, raises StatusChanged for entries
 * that report a change, and then hands on to the base class. AddValue stores samples as
 * DateIntValue entries in ValueList and feeds the average queue, which ResetValues rebuilds from a
 * supplied history.
 */
using CommandCommunication.Debugging;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tools.Helper;

namespace SELROVIA.Modbus.Models.Values
{
    public class Hex32ModbusValue : ModbusValue<int>, IMeasureValue, ISelection
    {
        /// <summary>
        /// Invoked once for each status entry whose Set call returns true during UpdateValue; when
        /// it is null, nobody is notified.
        /// </summary>
        public Action<Types.Status> StatusChanged;

        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public Hex32ModbusValue(ModbusValueProperty property, List<Types.Status> status, IBlobRepository repo) : base(property.Address, 2, property.Name,
            property.Unit, repo)
        {
            // Kept as given; a null or empty list makes UpdateValue skip status checks and makes
            // GetFormatedValue fall back to hex.
            Status = status;
            Reset();
            Digits = 0;
        }

        /// <summary>
        /// Gets the value list.
        /// </summary>
        /// <value>The value list.</value>
        public override ObservableCollection<DateValue> ValueList
        {
            get => _valueList ?? (_valueList = new ObservableCollection<DateValue>());
            set => Set(ref _valueList, value);
        }

        public override ObservableCollection<DateValue> AverageList
        {
            get => _averageList ?? (_averageList = new ObservableCollection<DateValue>());
            set => Set(ref _averageList, value);
        }

        public List<Types.Status> Status { get; }

        public override void UpdateValue(double value, DateTime requestTime, DateTime? responseTime = null)
        {
            if (Status?.Count > 0)
            {
                foreach (var stat in Status)
                {
                    // The double is truncated to int before the status sees it, so every entry
                    // evaluates the same raw register number.
                    if (stat.Set((int)value))
                    {
                        StatusChanged?.Invoke(stat);
                    }
                }
            }

            // Runs whether or not any status was configured, so the value path is the same in both
            // cases.
            base.UpdateValue(value, requestTime, responseTime);
        }

        public override void AddValue(double value, DateTime requestDate, DateTime? responseDate = null)
        {
            // Without a converter the raw value is kept unchanged.
            value = _convert?.Invoke(value) ?? value;
            AddToMinMax(value.ToDoubleOrNan());
            var dateValue = new DateIntValue(requestDate, value.ToDoubleOrNan());
            // Only the list insertion is guarded by _locker; min/max and the average queue are
            // updated outside it.
            lock (_locker)
            {
                ValueList.Add(dateValue);
            }

            AddToAverageQueue(_avgQueue, value);
        }


        public override void Reset()
        {
            ValueList.Clear();
            AverageList.Clear();
            base.Reset();
        }

        public override void ResetValues(List<DateValue> valueList)
        {
            lock (this)
            {
                AverageList = new ObservableCollection<DateValue>();
                // Averages are rebuilt in a separate queue and only swapped into _avgQueue after
                // the whole history has been replayed.
                _avgTempQueue = new Queue<double>();
            }

            foreach (var item in valueList)
            {
                AddToAverageQueue(_avgTempQueue, item.Value);
                // Each history item adds one AverageList entry at that item's date, holding
                // GetTempAverage of the queue as it stands after the item.
                AddAverage(GetTempAverage(), item.Date);
            }

            _avgQueue = _avgTempQueue;

            if (ValueList.Count > 0)
            {
                // The formatted current value comes from the existing ValueList, not from the
                // history passed in.
                FormatedValue = GetFormatedValue(ValueList.Last().Value);
            }

            if (AverageList.Count > 0) FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
        }

        public override void MakeFormatedValue()
        {
            if (ValueList.Count <= 0) return;
            FormatedValue = GetFormatedValue(ValueList.LastOrDefault().Value);
            FormatedValueAvg = GetFormatedValue(GetAverage());
        }

        public override void ReadValueFromList(List<ushort> data, DateTime requestTime, DateTime? responseTime = null)
        {
            // Frames whose register count differs from Length are ignored, leaving Value and the
            // lists untouched.
            if (data.Count != Length)
                return;
            Value = BitConverterHelper.GetInt32Value(data);
            UpdateValue(Value, requestTime, responseTime);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Record length decides the layout: anything shorter than DateDateIntValue.DataSize is
            // read as a single-date DateIntValue.
            var currentvalue = response.Count < DateDateIntValue.DataSize ? new DateIntValue(response, 0) : new DateDateIntValue(response, 0) as DateValue;

            if (currentvalue is DateDateValue dateValue)
            {
                // Two-date records pass their second date on as the response time.
                UpdateValue(dateValue.Value, dateValue.Date, dateValue.Date2);
            }
            else
            {
                UpdateValue(currentvalue.Value, currentvalue.Date);
            }
        }

        protected override int GetTypeID()
        {
            return 209;
        }

        public override byte[] GetBlobData()
        {
                var blobData = new List<byte>();
            // With no sample yet, an empty array is returned.
            if (ValueList.Count > 0)
            {
                var value = ValueList.Last();
                blobData = value.GetBytes();
            }

            return blobData.ToArray();
        }

        public override int GetBlobDataLength()
        {
            return DateValue.DataSize;
        }

        public override string GetFormatedValue(double value)
        {
            // With statuses configured, the number is ignored and each status whose Value is above
            // zero gets its own line; otherwise NaN gives "---", 255 gives "000000ff" and -1 gives
            // "ffffffff".
            return Status?.Count > 0 ? string.Join("\n", Status.Where(stat => stat.Value > 0).Select(s => $"{s}")) : double.IsNaN(value) ? "---" : $"{(int)value:x8}";

        }

    }
}
