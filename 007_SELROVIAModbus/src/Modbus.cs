/*
 * Defines three Modbus building blocks: a selected-control subclass that picks default graph and
 * table value IDs from a measurement container, a static lazily created holder for one shared
 * timestamp, and an abstract generic base for values read from a span of 16-bit registers.
 * ModbusValue turns a register list into bytes and passes them to the blob base through
 * OnBlobSuccess. Subclasses supply date range, formatting, list trimming and reset logic. Min,
 * max, average and start-end difference are derived from ValueList and rounded or formatted with
 * Digits.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using CommandCommunication.Interface;
using CommandCommunication.Command;
using CommandCommunication.SelectedControl;
using System.Collections;
using CommandCommunication.ValueList;
using System.Windows;
using System.Threading.Tasks;
using CommandCommunication.Device;
using Tools.SerialPortCommunication;
using Tools.Collections;
using Tools.Helper;
using DatabaseClasses;
using System.Linq;
using CommandCommunication;
using SELROVIA.Command.Communication.DataLogging;
using CommandCommunication.Message;

namespace SELROVIA.Modbus
{
    public class ModbusSelectedControl : BaseSelectedControl
    {
        public ModbusSelectedControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        #region Overrides
        /// <summary>
        /// The count check runs after each add, so the loop stops once three IDs are collected.
        /// Five values give the first three IDs, and fewer than three give all of them.
        /// </summary>
        protected override List<int> GetDefaultGraphIDs()
        {
            List<int> result = new List<int>();

            foreach (IMeasureValue value in Container.AllValues)
            {
                result.Add(value.ValueID);

                if (result.Count > 2)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the graph default, this takes every value ID in container order, with no limit.
        /// </summary>
        protected override List<int> GetDefaultTableIDs()
        {
            List<int> result = new List<int>();

            foreach (IMeasureValue value in Container.AllValues)
            {
                result.Add(value.ValueID);
            }

            return result;
        }
        #endregion
    }

    public sealed class ModbusTimeSyncer
    {
        #region Singelton
        /// <summary>
        /// Volatile, so a thread reading the field outside the lock sees the assigned instance.
        /// </summary>
        private static volatile ModbusTimeSyncer instance;
        private static object syncRoot = new Object();

        private ModbusTimeSyncer() { }

        public static ModbusTimeSyncer Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ModbusTimeSyncer();
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Time Getters
        /// <summary>
        /// Null means no timestamp has been captured since the last reset.
        /// </summary>
        DateTime? ActTime { get; set; }

        public void ResetTime()
        {
            ActTime = null;
        }

        /// <summary>
        /// The first call after ResetTime captures DateTime.Now. Later calls return that same value
        /// until ResetTime runs again, so all callers share one timestamp.
        /// </summary>
        public DateTime GetActTime()
        {
            if (!ActTime.HasValue)
            {
                ActTime = DateTime.Now;
            }

            return ActTime.Value;
        }
        #endregion
    }

    public abstract class ModbusValue<T> : DatabaseClasses.BlobContainer, IModbusValue
    {
        #region Abstracts
        public abstract void ResetValues(List<DateValue> values);
        public abstract void RemoveValuesBefore(DateTime time);
        #endregion

        #region Constructors
        /// <summary>
        /// Placeholder text shown until a subclass sets the average.
        /// </summary>
        protected string _formatedValueAvg = "---";

        /// <summary>
        /// Digits starts at two decimal places for all formatted output.
        /// </summary>
        protected ModbusValue(int startAddress, int lenght, string name, string unit, DatabaseClasses.IBlobRepository repo)
        {
            StartAddress = startAddress;
            Length = lenght;
            Name = name;
            Unit = unit;
            Repo = repo;
            Digits = 2;
        }
        #endregion

        #region Properties
        public int StartAddress { get; set; }

        public int Length { get; set; }

        /// <summary>
        /// The ID mirrors StartAddress, and assignments are ignored.
        /// </summary>
        public virtual int ValueID
        {
            get => StartAddress;
            set { }
        }

        public bool IsAddItem => false;

        public bool IsUnitAvailable => Unit != null && Unit.Length > 0;
        #endregion

        #region Notify Property Changed

        private string _name;
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        private string _unit;
        public string Unit
        {
            get => _unit;
            set => Set(ref _unit, value);
        }

        private string _formatedValue;
        public string FormatedValue
        {
            get => _formatedValue;
            set => Set(ref _formatedValue, value);
        }

        private string _formatedDiffValue;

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

        private T _value;
        public T Value
        {
            get => _value;
            set => Set(ref _value, value);
        }
        #endregion

        #region Notify List
        public virtual ObservableCollection<DateValue> ValueList { get; set; }


        public virtual ObservableCollection<DateValue> AverageList { get; set; }


        public IList<DateValue> GetValueList => ValueList;
        public IList<DateValue> GetAverageList => AverageList;
        #endregion

        #region ISelection implementations
        public uint Digits { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// The list must hold exactly Length registers. Any other count returns silently and leaves
        /// the value unchanged.
        /// </summary>
        public virtual void ReadValueFromList(List<ushort> data)
        {
            if (data.Count != Length)
            {
                return;
            }

            List<byte> bytes = BitConverterHelper.GetBytesFromUShorts(data);

            OnBlobSuccess(bytes);
        }

        #region Reset values
        /// <summary>
        /// NaN min and max make IsMinMaxAvailable false until new values arrive.
        /// </summary>
        public virtual void Reset()
        {
            FormatedValue = "---";
            MinValue = double.NaN;
            MaxValue = double.NaN;
        }

        #endregion
        #endregion

        #region ModbusValueProvider methods
        /// <summary>
        /// Each register is two bytes, so Length 3 gives 6 bytes.
        /// </summary>
        public virtual int GetBlobDataLength() => (Length * 2);
        #endregion

        #region BlobContainer Methods
        public abstract DateTime GetLastDate();

        public abstract DateTime GetFirstDate();

        public abstract string GetFormatedValue(double value);

        public abstract void MakeFormatedValue();


        #endregion

        #region Format
        public virtual string StrFormat => FormatHelper.GetStringFormat(Digits);
        #endregion

        #region need for measureVAlue
        public double MinValue
        {
            get => _minValue;

            set
            {
                // Set returns true only when the value changed, so the dependent formatted
                // notification fires only then.
                if (Set(ref _minValue, value))
                    RaisePropertyChanged("FormatedMinValue");
            }
        }
        public double MaxValue
        {
            get => _maxValue;

            set
            {
                if (Set(ref _maxValue, value))
                    RaisePropertyChanged("FormatedMaxValue");
            }
        }
        private double _minValue, _maxValue;

        public double DiffStartEnd
        {
            get
            {
                // First and last are rounded to Digits before subtracting. With Digits 2, first
                // 1.004 and last 1.236, the result is 1.24 - 1.00 = 0.24. An empty list gives NaN.
                return ValueList.Count > 0 ? Math.Round(GetValueList.Last().Value, (int)Digits) - Math.Round(GetValueList.First().Value, (int)Digits) : Double.NaN;
            }
        }

        /// <summary>
        /// The format string from FormatHelper goes inside a composite format item, so Digits
        /// controls the shown decimals.
        /// </summary>
        public string FormatedMinValue => string.Format("{0:" + StrFormat + "}", MinValue);
        public string FormatedMaxValue => string.Format("{0:" + StrFormat + "}", MaxValue);
        /// <summary>
        /// Besides both being set, min and max must format to different text. Values that round to
        /// the same string at the current Digits count as unavailable.
        /// </summary>
        public virtual bool IsMinMaxAvailable => !double.IsNaN(MinValue) && !double.IsNaN(MaxValue) && String.Compare(FormatedMinValue, FormatedMaxValue) != 0;

        /// <summary>
        /// A null or empty list gives NaN. Otherwise this is the unrounded mean of every value in
        /// ValueList.
        /// </summary>
        public double AvgValue => ValueList?.Count > 0 ? ValueList.Select(vl => vl.Value).Average() : Double.NaN;
        #endregion
    }

}
