/*
 * Holds a signed 16-bit value read from one Modbus register and scaled down by a power of ten set
 * by the property's Digits. Register data goes through ReadValueFromList into UpdateValue, which
 * divides by 10^Digits before the base class takes over. Stored blob records skip that division.
 * AddValue keeps samples as plain DateValue entries and feeds the average queue, which ResetValues
 * rebuilds from a supplied history. GetBlobData serialises the latest sample.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Interface;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DatabaseClasses;
using Tools.Helper;

namespace SELROVIA.Modbus.Models.Values
{
    public class Int16ModbusValue : ModbusValue<short>, IMeasureValue, ISelection
    {
        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;

        public Int16ModbusValue(ModbusValueProperty property, IBlobRepository repo) : base(property.Address, 1, property.Name, property.Unit, repo)
        {
            // Null when the property has no ConvertHelper.
            _convert = property.ConvertHelper?.Converter;
            Reset();
            // Number of implied decimal places, used both for scaling in UpdateValue and for
            // display in GetFormatedValue.
            Digits = (uint)property.Digits;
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
                // The temporary queue is filled by the replay below and only then becomes
                // _avgQueue, so later AddValue calls continue from the rebuilt state.
                _avgTempQueue = new Queue<double>();
            }
            foreach (var item in valueList)
            {
                AddToAverageQueue(_avgTempQueue, item.Value);
                // Adds one average entry per history item, stamped with that item's date.
                AddAverage(GetTempAverage(), item.Date);
            }

            _avgQueue = _avgTempQueue;

            // Taken from the current ValueList, not from the history argument.
            if (ValueList.Count > 0) FormatedValue = GetFormatedValue(ValueList.Last().Value);
            if (AverageList.Count > 0) FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
        }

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
            // Example: a raw 1234 with Digits 2 gives 1234 / 100 = 12.34, while Digits 0 divides
            // by 1 and leaves the value as it is.
            var div = Math.Pow(10, Digits);
            value /= div;
            base.UpdateValue(value, requestTime, responseTime);
        }

        /// <summary>
        /// This is a separate virtual overload, not an override; it applies no converter and adds
        /// to ValueList without taking a lock.
        /// </summary>
        public virtual void AddValue(double value, DateTime date)
        {
            AddToMinMax(value);
            var dateValue = new DateValue(date, value);
            ValueList.Add(dateValue);
            AddToAverageQueue(_avgQueue, value);
        }
     

        public override void MakeFormatedValue()
        {
            // On an empty ValueList both formatted strings keep their previous text.
            if (ValueList.Count <= 0) return;
            FormatedValue = GetFormatedValue(ValueList.LastOrDefault().Value);
            FormatedValueAvg = GetFormatedValue(GetAverage());
        }

        public override void ReadValueFromList(List<ushort> data, DateTime requestTime, DateTime? responseTime = null)
        {
            // Frames whose count differs from Length are ignored.
            if (data.Count != Length)
                return;
            Value = BitConverterHelper.GetInt16Value(data);
            UpdateValue(Value, requestTime, responseTime);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // The stored value is already scaled, so it is passed to the base UpdateValue
            // without dividing by 10^Digits again.
            var currentvalue = new DateValue(response, 0);

            base.UpdateValue(currentvalue.Value, currentvalue.Date);
        }

        protected override int GetTypeID()
        {
            return 207;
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
            return 12;
        }

        public override string GetFormatedValue(double value)
        {
            // Uses the same Digits as the scaling in UpdateValue, so 12.34 with Digits 2 keeps
            // both places.
            return value.ToStringWithDigits(Digits);
        }
    }
}
