/*
 * Shows temperature measurements in Celsius or Fahrenheit. Raw values stay in the base lists, and
 * a separate calculated list is used when Fahrenheit is selected. The chosen unit comes from the
 * settings model, except that measurements with a fixed unit ID start in Celsius. Changing the
 * unit clears the calculated lists, and UpdateUnit re-applies the setting, sets the unit label and
 * reformats the latest values.
 */
using System;
using System.Linq;
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using Tools.Extension;
using Tools.Helper;
using SELROVIA.DADEx.XmlResources;

namespace DadexModels.Model.UnitConvertionModels
{
    public class TemperatureValuesModel : CalcValuesModel
    {
        public TemperatureValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader)
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            InitSettings();
        }

        private void InitSettings()
        {
            var settings = SettingsModel.GetInstance(Repo);
            // Fixed-unit measurements start in Celsius whatever the setting is. UpdateUnit later
            // replaces this with the setting whenever the base call returns true.
            UnitForTemp = MeasurementID.IsFixedUnitID ? EUnitConvertTemperature.DegreeCelcius : settings.Temperature;
        }

        private EUnitConvertTemperature _unitForTemp;
        private EUnitConvertTemperature UnitForTemp
        {
            get => _unitForTemp;
            set
            {
                // The calculated lists are cleared only when Set reports a change, so the base can
                // rebuild them for the new unit.
                if (Set(ref _unitForTemp, value))
                {
                    CalcValueList = null;
                    CalcAverageList = null;
                }
            }
        }

        /// <summary>
        /// Celsius reads the stored values directly. Only Fahrenheit uses the calculated list.
        /// </summary>
        public override System.Collections.Generic.IList<DateValue> GetValueList =>
            UnitForTemp == EUnitConvertTemperature.Fahrenheit ? CalcValueList : ValueList;

        public override System.Collections.Generic.IList<DateValue> GetAverageList =>
            UnitForTemp == EUnitConvertTemperature.Fahrenheit ? CalcAverageList : AverageList;

        public override double MinValue
        {
            get
            {
                return UnitForTemp == EUnitConvertTemperature.Fahrenheit
                    ? FormatHelper.ToDoubleOrNan(base.MinValue).ToFahrenheit()
                    : FormatHelper.ToDoubleOrNan(base.MinValue);
            }
            protected set => base.MinValue = value;
        }

        public override double MaxValue
        {
            get
            {
                return UnitForTemp == EUnitConvertTemperature.Fahrenheit
                    ? FormatHelper.ToDoubleOrNan(base.MaxValue).ToFahrenheit()
                    : FormatHelper.ToDoubleOrNan(base.MaxValue);
            }
            protected set => base.MaxValue = value;
        }

        /// <summary>
        /// Counts as the original unit only when the global setting is Celsius and the unit is
        /// available. This reads the settings instance, not UnitForTemp.
        /// </summary>
        protected override bool IsOriginalUnit =>
            SettingsModel.GetInstance(Repo).Temperature == EUnitConvertTemperature.DegreeCelcius && IsUnitAvailable;

        public override bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, SettingsModel settingsModel)
        {
            if (base.UpdateUnit(unitLoader, settingsModel))
            {
                UnitForTemp = settingsModel.Temperature;
                // The label is the name of unit entry 61 for Celsius or entry 62 for Fahrenheit.
                // It is null if that entry is missing, and other values keep the current label.
                Unit = UnitForTemp switch
                {
                    EUnitConvertTemperature.DegreeCelcius => unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(61))?.Name,
                    EUnitConvertTemperature.Fahrenheit => unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(62))?.Name,
                    _ => Unit
                };
            }
            // Reformats the last value and the last average in the current unit even when the base
            // call returned false, and the method always returns true.
            if (ValueList?.Count > 0)
            {
                SetFormatedValue(ValueList.LastOrDefault().Value);
            }
            if (AverageList?.Count > 0)
            {
                SetFormatedValueAvg(AverageList.LastOrDefault().Value);
            }
            return true;
        }

        protected override double GetCalcValue(double value)
        {
            return UnitForTemp switch
            {
                EUnitConvertTemperature.DegreeCelcius => FormatHelper.ToDoubleOrNan(value),
                EUnitConvertTemperature.Fahrenheit => FormatHelper.ToDoubleOrNan(value).ToFahrenheit(),
                _ => value
            };
        }

        protected override void SetFormatedValue(double value)
        {
            base.SetFormatedValue(GetCalcValue(value));
        }

        protected override void SetFormatedValueAvg(double value)
        {
            base.SetFormatedValueAvg(GetCalcValue(value));
        }
    }
}
