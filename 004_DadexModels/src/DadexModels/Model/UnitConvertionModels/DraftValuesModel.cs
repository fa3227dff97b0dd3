/*
 * Presents draft readings in the user's chosen pressure unit while the raw readings stay
 * untouched. The unit comes from the settings at construction, or is pinned to Pa19C for a
 * fixed-unit measurement, and UpdateUnit can replace it later. GetCalcValue is the single
 * conversion point: Min, Max, the latest formatted value and the latest formatted average all pass
 * through it, and GetFormatedValue then picks a digit count for each unit. With Pa19C the raw
 * ValueList and AverageList are served; any other unit serves the calculated lists, which the
 * UnitForDraft setter resets on every change of unit.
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
    public class DraftValuesModel : CalcValuesModel
    {
        public DraftValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader)
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            // The unit is chosen once here; within this class it changes afterwards only through
            // UpdateUnit.
            InitSettings();
        }

        private void InitSettings()
        {
            var settingsModel = SettingsModel.GetInstance(Repo);
            // A fixed-unit measurement ignores the user setting and stays in Pa19C, which
            // GetCalcValue passes through unchanged and for which the raw lists are served.
            UnitForDraft = MeasurementID.IsFixedUnitID ? EUnitConvertDraft.Pa19C : settingsModel.Draft;
        }

        private EUnitConvertDraft _unitForDraft;
        private EUnitConvertDraft UnitForDraft
        {
            get { return _unitForDraft; }
            set
            {
                // Clears the cached converted lists only on an actual change so they are rebuilt in
                // the new unit.
                if (Set(ref _unitForDraft, value, nameof(UnitForDraft)))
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
                // Pa19C shows the raw readings; any other unit, e.g. kPa, returns CalcValueList,
                // which the setter cleared when the unit last changed.
                return UnitForDraft == EUnitConvertDraft.Pa19C ? ValueList : CalcValueList;
            }
        }

        public override IList<DateValue> GetAverageList
        {
            get
            {
                return UnitForDraft == EUnitConvertDraft.Pa19C ? AverageList : CalcAverageList;
            }
        }

        public override double MinValue
        {
            get
            {
                // The stored extreme is converted on every read, so a change of unit shows at once
                // without recomputing it; the protected setter stores values unconverted.
                return GetCalcValue(base.MinValue);
            }
            protected set { base.MinValue = value; }
        }

        public override double MaxValue
        {
            get
            {
                // Same read-time conversion as MinValue.
                return GetCalcValue(base.MaxValue);
            }
            protected set { base.MaxValue = value; }
        }

        protected override double GetCalcValue(double value)
        {
            switch (UnitForDraft)
            {
                case EUnitConvertDraft.Pa:
                    return value.ToDoubleOrNan().FromHPaToPa();
                case EUnitConvertDraft.InH20:
                    return value.ToDoubleOrNan().FromHPaToInH2O();
                case EUnitConvertDraft.CmH20:
                    return value.ToDoubleOrNan().FromHPaToCmH2O();
                case EUnitConvertDraft.InHG:
                    return value.ToDoubleOrNan().FromHPaToInHg();
                case EUnitConvertDraft.kPa:
                    return value.ToDoubleOrNan().FromHPaTokPa();
                case EUnitConvertDraft.mmH20:
                    return value.ToDoubleOrNan().FromHPaToMmH2O();
                case EUnitConvertDraft.mmHg:
                    return value.ToDoubleOrNan().FromHPaToMmHg();
                case EUnitConvertDraft.Psi:
                    return value.ToDoubleOrNan().FromHPaToPsi();
                case EUnitConvertDraft.MPa:
                    return value.ToDoubleOrNan().FromHPaToMPa();
                default:
                    return value;
            }
        }

        protected override bool IsOriginalUnit
        {
            // Any draft unit other than Pa19C forces false, whatever the base reports.
            get { return UnitForDraft == EUnitConvertDraft.Pa19C && base.IsOriginalUnit; }
        }

        public override string GetFormatedValue(double value, uint digits)
        {
            // Every listed unit overrides the digits the caller passed; e.g. with MPa selected,
            // GetFormatedValue(x, 2) formats with 6 digits, while Pa19C keeps the 2.
            switch (UnitForDraft)
            {
                case EUnitConvertDraft.Pa:
                    digits = 1;
                    break;
                case EUnitConvertDraft.InH20:
                    digits = 3;
                    break;
                case EUnitConvertDraft.CmH20:
                    digits = 2;
                    break;
                case EUnitConvertDraft.InHG:
                    digits = 3;
                    break;
                case EUnitConvertDraft.kPa:
                    digits = 3;
                    break;
                case EUnitConvertDraft.mmH20:
                    digits = 1;
                    break;
                case EUnitConvertDraft.mmHg:
                    digits = 2;
                    break;
                case EUnitConvertDraft.Psi:
                    digits = 3;
                    break;
                case EUnitConvertDraft.MPa:
                    digits = 6;
                    break;
            }

            return base.GetFormatedValue(value, digits);
        }

        public override string GetFormatedValue(double value)
        {
            // Digits survives only when the current unit has no case in the switch above.
            return GetFormatedValue(value, Digits);
        }

        public override bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, SettingsModel settingsModel)
        {
            // The new setting is taken and the label changed only when the base call returns true,
            // but the latest reading is reformatted either way and the method always returns true.
            if (base.UpdateUnit(unitLoader, settingsModel))
            {
                UnitForDraft = settingsModel.Draft;
                UpdateUnitWith(unitLoader, UnitForDraft);
            }
            // A null ValueList makes the comparison false and skips this; Count > 0 guarantees
            // LastOrDefault finds an element, and its raw value is converted by SetFormatedValue.
            if (ValueList?.Count > 0)
            {
                SetFormatedValue(ValueList.LastOrDefault().Value);
            }
            return true;
        }

        public void UpdateUnitWith(XmlResourceLoader<UnitData> unitLoader, EUnitConvertDraft unitForDraft)
        {
            // Sets the label by looking up the loader entry whose Number matches each case's id;
            // if no entry matches, the null-conditional leaves Unit null.
            switch (unitForDraft)
            {
                case EUnitConvertDraft.Pa:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(70))?.Name;
                    break;
                case EUnitConvertDraft.InH20:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(77))?.Name;
                    break;
                case EUnitConvertDraft.CmH20:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(72))?.Name;
                    break;
                case EUnitConvertDraft.InHG:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(79))?.Name;
                    break;
                case EUnitConvertDraft.kPa:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(78))?.Name;
                    break;
                case EUnitConvertDraft.inH2O:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(74))?.Name;
                    break;
                case EUnitConvertDraft.mmH20:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(71))?.Name;
                    break;
                case EUnitConvertDraft.mmHg:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(76))?.Name;
                    break;
                case EUnitConvertDraft.Psi:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(80))?.Name;
                    break;
                case EUnitConvertDraft.MPa:
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(82))?.Name;
                    break;
                default:
                    // Pa19C and any other unlisted value fall back to the unit id carried by
                    // MeasurementID.
                    Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals((int)MeasurementID.UnitID))?.Name;
                    break;
            }
        }

        protected override void SetFormatedValue(double value)
        {
            // Callers pass raw values; converting here means the base formats the number in the
            // display unit.
            base.SetFormatedValue(GetCalcValue(value));
        }

        protected override void SetFormatedValueAvg(double value)
        {
            base.SetFormatedValueAvg(GetCalcValue(value));
        }
    }
}
