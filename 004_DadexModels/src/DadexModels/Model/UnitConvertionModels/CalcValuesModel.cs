/*
 * Adds converted copies of the raw value and average series, mapping each entry through the
 * abstract GetCalcValue and keeping its date. The copies are built lazily: reading CalcValueList
 * or CalcAverageList while it is null creates the list and fills it from the raw series. After
 * that, AddValue and AddAverage append each new converted entry. Reset, or setting a list to null,
 * makes the next read rebuild it.
 */
using ClientModels.Interfaces;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using System.Collections.Generic;

namespace DadexModels.Model.UnitConvertionModels
{
    public abstract class CalcValuesModel : MeasurementValueModel
    {
        private IList<DateValue> _calcValueList;
        private IList<DateValue> _calcAverageList;

        protected abstract double GetCalcValue(double value);

        protected CalcValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader, XmlResourceLoader<MeasureData> measureLoader) : base(repo, measurementID, unitLoader, measureLoader)
        {
        }

        public IList<DateValue> CalcValueList
        {
            get
            {
                if (_calcValueList == null)
                {
                    // Assigned before filling because CheckUpdateCalcValue only adds to an
                    // existing list; in the other order the list would stay empty.
                    _calcValueList = new List<DateValue>();
                    CheckFillCalcValueList();
                }

                return _calcValueList;
            }
            set => Set(ref _calcValueList, value);
        }

        public IList<DateValue> CalcAverageList
        {
            get
            {
                if (_calcAverageList == null)
                {
                    _calcAverageList = new List<DateValue>();
                    CheckFillAverageValueList();
                }

                return _calcAverageList;
            }
            set => Set(ref _calcAverageList, value);
        }

        protected virtual void CheckFillCalcValueList()
        {
            // In the original unit the list stays empty.
            if (IsOriginalUnit)
                return;

            foreach (var value in ValueList)
            {
                CheckUpdateCalcValue(value.Value, value.Date);
            }
        }

        /// <summary>
        /// Rebuilt from the raw average series, each entry with the average at its own date.
        /// </summary>
        protected virtual void CheckFillAverageValueList()
        {
            if (!IsOriginalUnit)
            {
                foreach (var value in AverageList)
                {
                    CheckUpdateCalcAverage(value.Value, value.Date);
                }
            }
        }


        public override void UpdateValue(double value, DateTime date)
        {
            // The base calls the virtual AddValue and AddAverage overrides below, so the converted
            // lists grow along with the raw ones.
            base.UpdateValue(value, date);
        }

        public override void AddValue(double value, DateTime date)
        {
            base.AddValue(value, date);
            CheckUpdateCalcValue(value, date);
        }

        public override void AddAverage(double value, DateTime date)
        {
            base.AddAverage(value, date);
            CheckUpdateCalcAverage(value, date);
        }

        public override void Reset()
        {
            base.Reset();
            // Nulled so the next read rebuilds the lists from the now empty raw series.
            CalcValueList = null;
            CalcAverageList = null;
        }

        /// <summary>
        /// In the original unit no converted series is kept and the calc lists stay empty. A new
        /// value or average is added only to a list already built; a list not yet built takes it
        /// in when it is built on its next read.
        /// </summary>
        protected virtual bool IsOriginalUnit => MeasurementID.IsFixedUnitID;

        protected virtual void CheckUpdateCalcValue(double value, DateTime date)
        {
            if (!IsOriginalUnit)
                _calcValueList?.Add(new DateValue(date, GetCalcValue(value)));
        }

        protected virtual void CheckUpdateCalcAverage(double value, DateTime date)
        {
            if (!IsOriginalUnit)
                _calcAverageList?.Add(new DateValue(date, GetCalcValue(value)));
        }
    }
}
