using CommandCommunication.Model;
using DatabaseClasses;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MqttCommunication.Models
{
    /// <summary>
    /// A 32-bit word received over MQTT, shown in hex, or as the names of its active status flags
    /// when the device description gives a status list.
    /// </summary>
    public class Hex32MqttValue : MqttValue<int>
    {
        private ObservableCollection<DateValue> _valueList;
        private ObservableCollection<DateValue> _averageList;

        public Hex32MqttValue(int startAddress, string name, List<Status> status, IBlobRepository repo)
            : base(startAddress, 2, name, null, repo)
        {
            Status = status;
            Reset();
            Digits = 0;
        }

        public List<Status> Status { get; }

        public override ObservableCollection<DateValue> ValueList { get => _valueList ?? (_valueList = new ObservableCollection<DateValue>()); set => Set(ref _valueList, value); }

        public override ObservableCollection<DateValue> AverageList { get => _averageList ?? (_averageList = new ObservableCollection<DateValue>()); set => Set(ref _averageList, value); }

        /// <summary>
        /// The status flags take the word before the reading is stored.
        /// </summary>
        public override void UpdateValue(double value, DateTime requestTime, DateTime? responseTime = null)
        {
            if (Status?.Count > 0)
            {
                foreach (var stat in Status)
                    stat.Set((int)(uint)value);
            }

            base.UpdateValue(value, requestTime, responseTime);
        }

        public override void Reset()
        {
            ValueList.Clear();
            AverageList.Clear();
            base.Reset();
        }

        public override void ResetValues(List<DateValue> valueList)
        {
            AverageList = new ObservableCollection<DateValue>();
            _avgTempQueue = new Queue<double>();

            foreach (var item in valueList)
            {
                AddToAverageQueue(_avgTempQueue, item.Value);
                AddAverage(GetTempAverage(), item.Date);
            }

            _avgQueue = _avgTempQueue;

            if (ValueList.Count > 0)
                FormatedValue = GetFormatedValue(ValueList.Last().Value);
            if (AverageList.Count > 0)
                FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
        }

        public override void MakeFormatedValue()
        {
            if (ValueList.Count <= 0) return;
            FormatedValue = GetFormatedValue(ValueList.Last().Value);
            FormatedValueAvg = GetFormatedValue(GetAverage());
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            var value = new DateIntValue(response, 0);
            UpdateValue(value.Value, value.Date);
        }

        /// <summary>
        /// Type 409 tags MQTT hex value records in blob storage.
        /// </summary>
        protected override int GetTypeID() => 409;

        /// <summary>
        /// Only the latest reading is stored, as a word with its date; with no readings an empty
        /// array is returned.
        /// </summary>
        public override byte[] GetBlobData()
        {
            var last = ValueList.LastOrDefault();
            return last == null ? new byte[0] : new DateIntValue(last.Date, last.Value).GetBytes().ToArray();
        }

        public override int GetBlobDataLength() => DateIntValue.DataSize;

        /// <summary>
        /// With statuses given, one active flag name per line; otherwise eight hex digits.
        /// </summary>
        public override string GetFormatedValue(double value)
            => Status?.Count > 0 ? string.Join("\n", Status.Where(stat => stat.Value > 0).Select(s => $"{s}")) : double.IsNaN(value) ? "---" : $"{(uint)value:x8}";
    }
}
