/*
 * Holds a measured float value read from two Modbus registers, keeping a list of timestamped
 * values and a list of running averages. Live reads come in through ReadValueFromList and stored
 * blobs through OnBlobSuccess, and both end in the base UpdateValue. GetBlobData serializes only
 * the latest entry. Reset, ResetValues, MakeFormatedValue and GetBlobData work on the lists while
 * holding the base class's _locker.
 */
using CommandCommunication.Debugging;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using SELROVIA.Modbus.Types;
using Tools.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELROVIA.Modbus.Models.Values
{
  public class FloatModbusValue : ModbusValue<float>, IMeasureValue, ISelection
  {
    public FloatModbusValue(ModbusValueProperty property,
      IBlobRepository repo) : base(property.Address, 2, property.Name, property.Unit, repo)
    {
      // Null when the property has no convert helper.
      _convert = property.ConvertHelper?.Converter;
      Reset();
      Digits = (uint)property.Digits;
    }

    private ObservableCollection<DateValue> _valueList;
    /// <summary>
    /// Created on first access, so reading these properties gives a list even after null has been
    /// assigned.
    /// </summary>
    public override ObservableCollection<DateValue> ValueList { get => _valueList ?? (_valueList = new ObservableCollection<DateValue>()); set => Set(ref _valueList, value); }

    private ObservableCollection<DateValue> _averageList;
    public override ObservableCollection<DateValue> AverageList { get => _averageList ?? (_averageList = new ObservableCollection<DateValue>()); set => Set(ref _averageList, value); }

    public override void Reset()
    {
      lock (_locker)
      {
        ValueList.Clear();
        AverageList.Clear();
        base.Reset();
      }
    }
    public override void ResetValues(List<DateValue> valueList)
    {
      lock (_locker)
      {
        // Rebuilds only the average list, feeding the given values through a fresh queue that then
        // replaces _avgQueue; ValueList is left as it is.
        AverageList = new ObservableCollection<DateValue>();
        _avgTempQueue = new Queue<double>();

        foreach (var i in valueList)
        {
          AddToAverageQueue(_avgTempQueue, i.Value);
          AddAverage(GetTempAverage(), i.Date);
        }

        _avgQueue = _avgTempQueue;

        if (ValueList.Count > 0)
          FormatedValue = GetFormatedValue(ValueList.Last().Value);
        if (AverageList.Count > 0)
          FormatedValueAvg = GetFormatedValue(AverageList.Last().Value);
      }
    }
    public override void MakeFormatedValue()
    {
      if (ValueList.Count > 0)
      {
        lock (_locker)
        {
          FormatedValue = GetFormatedValue(ValueList.LastOrDefault().Value);
          FormatedValueAvg = GetFormatedValue(GetAverage());
        }
      }
    }
    public override void ReadValueFromList(List<ushort> data, DateTime requestTime, DateTime? responseTime = null)
    {
      // Data of any length other than the two registers is ignored, with no update.
      if (data.Count != Length) return;
      Value = BitConverterHelper.GetFloatValue(data);
      UpdateValue(Value, requestTime, responseTime);
    }

    public override void OnBlobSuccess(List<byte> response)
    {
      // A response long enough for a DateDateValue carries a second date, which is passed on as
      // the response time; a shorter one is read as a plain DateValue.
      if (response.Count >= DateDateValue.DataSize)
      {
        var temp = new DateDateValue(response, 0);
        UpdateValue(temp.Value, temp.Date, temp.Date2);
      }
      else
      {
        var temp = new DateValue(response, 0);
        UpdateValue(temp.Value, temp.Date, null);
      }
    }

    protected override int GetTypeID() => 202;

    public override byte[] GetBlobData()
    {
      var list = new List<byte>();
      if (ValueList.Count > 0)
      {
        lock (_locker)
        {
          var val = ValueList.LastOrDefault();
          if (val != null)
          {
            list = val.GetBytes();
          }
        }
      }
      return list.ToArray();
    }
    /// <summary>
    /// Reports the default DateValue size when no value has been recorded yet.
    /// </summary>
    public override int GetBlobDataLength() => ValueList.LastOrDefault()?.Size ?? DateValue.DataSize;
    public override string GetFormatedValue(double value) => FormatHelper.ToStringWithDigits(value, Digits);
  }
}
