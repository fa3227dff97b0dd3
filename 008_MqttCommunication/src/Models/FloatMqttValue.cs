/*
 * Holds a float value received over MQTT, keeping its readings and running averages with their
 * dates in ValueList and AverageList. A stored blob is read back through UpdateValue like a new
 * reading. ResetValues rebuilds the averages from a given history, and MakeFormatedValue refreshes
 * the shown texts, rounded to Digits. Only the latest reading is written to a blob, as one
 * DateValue.
 */
using CommandCommunication.Model;
using DatabaseClasses;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tools.Helper;

namespace MqttCommunication.Models
{
    /// <summary>
    /// A value received over MQTT and shown as a number with Digits decimals, keeping the readings
    /// and a running average for display and storage.
    /// </summary>
    public class FloatMqttValue : MqttValue<float>
    {
        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;

        public FloatMqttValue(int startAddress, string name, string unit, int digits, IBlobRepository repo, OnConvert convert)
            : base(startAddress, 2, name, unit, repo)
        {
            _convert = convert;
            Reset();
            Digits = (uint)digits;
        }

        /// <summary>
        /// Created on first read, so the Reset in the constructor can clear the lists before
        /// anything has been assigned to them.
        /// </summary>
        public override ObservableCollection<DateValue> ValueList { get => _valueList ?? (_valueList = new ObservableCollection<DateValue>()); set => Set(ref _valueList, value); }

        public override ObservableCollection<DateValue> AverageList { get => _averageList ?? (_averageList = new ObservableCollection<DateValue>()); set => Set(ref _averageList, value); }

        public override void Reset()
        {
            ValueList.Clear();
            AverageList.Clear();
            base.Reset();
        }

        /// <summary>
        /// Rebuilds the averages from the given history in a fresh queue, then swaps it in.
        /// </summary>
        public override void ResetValues(List<DateValue> valueList)
        {
            AverageList = new ObservableCollection<DateValue>();
            // The averages are built in a new queue, and _avgQueue is replaced only after the
            // loop, so the running average keeps its old contents until the rebuild is complete.
            _avgTempQueue = new Queue<double>();

            foreach (var item in valueList)
            {
                AddToAverageQueue(_avgTempQueue, item.Value);
                // Each item gets the average of the queue up to that item, stamped with the item's
                // own date.
                AddAverage(GetTempAverage(), item.Date);
            }

            _avgQueue = _avgTempQueue;

            // ValueList is left unchanged. Each list is checked for entries first, so Last does
            // not throw on an empty history.
            if (ValueList.Count > 0)
                FormatedValue = GetFormatedValue(ValueList.Last().Value);
            if (AverageList.Count > 0)
                FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
        }

        public override void MakeFormatedValue()
        {
            // Without readings, both texts keep their previous values.
            if (ValueList.Count <= 0) return;
            FormatedValue = GetFormatedValue(ValueList.Last().Value);
            FormatedValueAvg = GetFormatedValue(GetAverage());
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // The response holds one DateValue starting at offset 0, the layout that GetBlobData
            // writes.
            var value = new DateValue(response, 0);
            UpdateValue(value.Value, value.Date);
        }

        /// <summary>
        /// Type 402 tags MQTT float value records in blob storage.
        /// </summary>
        protected override int GetTypeID() => 402;

        /// <summary>
        /// With no readings, an empty array is written instead of a record.
        /// </summary>
        public override byte[] GetBlobData() => ValueList.LastOrDefault()?.GetBytes().ToArray() ?? new byte[0];

        public override int GetBlobDataLength() => DateValue.DataSize;

        public override string GetFormatedValue(double value) => FormatHelper.ToStringWithDigits(value, Digits);
    }
}
