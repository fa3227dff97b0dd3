/*
 * Holds an unsigned 32-bit integer read from two Modbus registers and displayed as a plain decimal
 * number. ReadValueFromList combines the registers into Value and forwards it through UpdateValue,
 * which only delegates to the base class. OnBlobSuccess restores a DateUIntValue or
 * DateDateUIntValue record chosen by length. AddValue applies the optional converter, records
 * min/max, stores a DateUIntValue under _locker and feeds the average queue. ResetValues replays a
 * supplied history to rebuild AverageList and the queue, and GetBlobData returns the last sample's
 * bytes.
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
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tools.Helper;

namespace SELROVIA.Modbus.Models.Values
{
    public class UInt32ModbusValue : ModbusValue<uint>, IMeasureValue, ISelection
    {
        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;

        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public UInt32ModbusValue(ModbusValueProperty property, IBlobRepository repo) : base(property.Address, 2, property.Name,
            property.Unit, repo)
        {
            // Null when the property has no ConvertHelper, in which case AddValue keeps raw
            // values.
            _convert = property.ConvertHelper?.Converter;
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

        public override void UpdateValue(double value, DateTime requestTime, DateTime? responseTime = null)
        {

            base.UpdateValue(value, requestTime, responseTime);
        }


        public override void AddValue(double value, DateTime requestDate, DateTime? responseDate = null)
        {
            value = _convert?.Invoke(value) ?? value;
            AddToMinMax(value.ToDoubleOrNan());
            var dateValue = new DateUIntValue(requestDate, value.ToDoubleOrNan());
            // Only the list insertion is serialised with _locker.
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
                // Averages are rebuilt in this temporary queue and swapped into _avgQueue only
                // after the replay.
                _avgTempQueue = new Queue<double>();
            }


            foreach (var item in valueList)
            {
                AddToAverageQueue(_avgTempQueue, item.Value);
                // Each history item adds one AverageList entry at its own date.
                AddAverage(GetTempAverage(), item.Date);
            }

            _avgQueue = _avgTempQueue;

            // The current value is taken from the existing ValueList, not from the history
            // argument.
            if (ValueList.Count > 0)
            {
                FormatedValue = GetFormatedValue(ValueList.Last().Value);
            }

            if (AverageList.Count > 0) FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
        }

        public override void MakeFormatedValue()
        {
            // With no samples, both formatted strings keep their previous text.
            if (ValueList.Count <= 0) return;
            FormatedValue = GetFormatedValue(ValueList.LastOrDefault().Value);
            FormatedValueAvg = GetFormatedValue(GetAverage());
        }

        public override void ReadValueFromList(List<ushort> data, DateTime requestTime, DateTime? responseTime = null)
        {
            // Frames whose register count differs from Length are ignored.
            if (data.Count != Length)
                return;
            Value = BitConverterHelper.GetUInt32Value(data);
            UpdateValue(Value, requestTime, responseTime);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Records shorter than DateDateUIntValue.DataSize are read as a single-date
            // DateUIntValue; longer ones are read as two-date records.
            var currentvalue =
                response.Count < DateDateUIntValue.DataSize
                    ? new DateUIntValue(response, 0)
                    : new DateDateUIntValue(response, 0) as DateValue;

            if (currentvalue is DateDateValue dateValue)
            {
                // A two-date record supplies its second date as the response time.
                UpdateValue(dateValue.Value, dateValue.Date, dateValue.Date2);
            }
            else
            {
                UpdateValue(currentvalue.Value, currentvalue.Date);
            }
        }

        protected override int GetTypeID()
        {
            return 210;
        }

        public override byte[] GetBlobData()
        {
            // Empty when no sample exists yet.
            var blobData = new List<byte>();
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
            // NaN is shown as "---" instead of being cast.
            if (double.IsNaN(value)) return "---";
            // Shows the full unsigned range, so 4294967295 prints as "4294967295"; fractional
            // converted values are truncated toward zero.
            return $"{(uint)value}";
        }
    }
}
