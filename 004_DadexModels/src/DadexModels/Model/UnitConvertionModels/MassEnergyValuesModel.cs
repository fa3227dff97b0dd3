/*
 * Shows mass-per-energy readings either as stored (mg_kWh) or converted (mg_MJ), with the choice
 * taken from the MassEnergy setting or pinned to mg_kWh for fixed-unit measurements. With mg_MJ
 * the value and average lists come from the calculated lists, and Min, Max, the latest value and
 * the latest average pass through ToMgPerkWh; every other choice serves the raw lists. The unit
 * setter clears the calculated lists on a change, and UpdateUnit, when the base update returns
 * true, takes the new setting and label, then reformats the latest value and average.
 */
using System.Collections.Generic;
using System.Linq;
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using Tools.Extension;
using Tools.Helper;

namespace DadexModels.Model.UnitConvertionModels
{
    public class MassEnergyValuesModel : CalcValuesModel
    {
        public MassEnergyValuesModel(
            IClientRepository repo,
            MeasurementID32 measurementID,
            XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader
            )
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            InitSettings();
        }

        private void InitSettings()
        {
            var settingsModel = SettingsModel.GetInstance(Repo);
            // A fixed unit pins the display to mg_kWh, which leaves readings unconverted.
            UnitForMassEnergy = MeasurementID.IsFixedUnitID ? EUnitConvertMassEnergy.mg_kWh : settingsModel.MassEnergy;
        }

        private EUnitConvertMassEnergy _unitForMassEnergy;
        private EUnitConvertMassEnergy UnitForMassEnergy
        {
            get { return _unitForMassEnergy; }
            set
            {
                // Setting the same unit again returns false here and keeps the calculated lists.
                if (Set(ref _unitForMassEnergy, value, nameof(UnitForMassEnergy)))
                {
                    CalcValueList = null;
                    CalcAverageList = null;
                }
                
            }
        }

        public override IList<DateValue> GetValueList
        {
            get
            {
                // mg_kWh and the default both return the raw list; only mg_MJ switches to
                // CalcValueList, which is null right after the setter changes the unit.
                switch (UnitForMassEnergy)
                {
                    case EUnitConvertMassEnergy.mg_MJ:
                        return CalcValueList;
                    case EUnitConvertMassEnergy.mg_kWh:
                        return ValueList;
                    default:
                        return ValueList;
                }
            }
        }

        public override IList<DateValue> GetAverageList
        {
            get
            {
                switch (UnitForMassEnergy)
                {
                    case EUnitConvertMassEnergy.mg_MJ:
                        return CalcAverageList;
                    case EUnitConvertMassEnergy.mg_kWh:
                        return AverageList;
                    default:
                        return AverageList;
                }
            }
        }

        public override double MinValue
        {
            get
            {
                switch (UnitForMassEnergy)
                {
                    case EUnitConvertMassEnergy.mg_MJ:
                        return base.MinValue.ToDoubleOrNan().ToMgPerkWh();
                    case EUnitConvertMassEnergy.mg_kWh:
                        return base.MinValue.ToDoubleOrNan();
                }
                return base.MinValue.ToDoubleOrNan();
            }
            protected set { base.MinValue = value; }
        }

        public override double MaxValue
        {
            get
            {
                switch (UnitForMassEnergy)
                {
                    case EUnitConvertMassEnergy.mg_MJ:
                        return base.MaxValue.ToDoubleOrNan().ToMgPerkWh();
                    case EUnitConvertMassEnergy.mg_kWh:
                        return base.MaxValue.ToDoubleOrNan();
                }
                return base.MaxValue.ToDoubleOrNan();
            }
            protected set { base.MaxValue = value; }
        }

        protected override double GetCalcValue(double value)
        {
            switch (UnitForMassEnergy)
            {
                case EUnitConvertMassEnergy.mg_MJ:
                    return value.ToDoubleOrNan().ToMgPerkWh();
                case EUnitConvertMassEnergy.mg_kWh:
                    return value.ToDoubleOrNan();
                default:
                    return value;
            }
        }

        protected override bool IsOriginalUnit
        {
            // Any unit other than mg_kWh makes this false whatever the base reports.
            get { return UnitForMassEnergy == EUnitConvertMassEnergy.mg_kWh && base.IsOriginalUnit; }
        }

        public override bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, SettingsModel settingsModel)
        {
            if (base.UpdateUnit(unitLoader, settingsModel))
            {
                UnitForMassEnergy = settingsModel.MassEnergy;
                // Only the two listed units change the label; any other value keeps the previous
                // Unit text, and a number with no loader entry sets Unit to null.
                switch (UnitForMassEnergy)
                {
                    case EUnitConvertMassEnergy.mg_MJ:
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(190))?.Name;
                        break;
                    case EUnitConvertMassEnergy.mg_kWh:
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(191))?.Name;
                        break;
                }
            }
            if (ValueList?.Count > 0)
            {
                SetFormatedValue(ValueList.LastOrDefault().Value);
            }
            // Unlike the draft models, the latest average is reformatted too, again from the raw
            // value so SetFormatedValueAvg converts it exactly once.
            if (AverageList?.Count > 0)
            {
                SetFormatedValueAvg(AverageList.LastOrDefault().Value);
            }
            return true;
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
