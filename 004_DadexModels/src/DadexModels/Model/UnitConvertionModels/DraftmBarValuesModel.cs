/*
 * Draft model whose unit comes from the separate Draft1 setting and whose untouched unit is mbar.
 * For a measurement without a fixed unit, construction also switches on the Draft1 display in the
 * settings object before reading the unit from Draft1. UpdateUnit re-reads Draft1 only when the
 * base update returns true, but reformats the latest reading every time, converting it through
 * GetCalcValue.
 */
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
    /// <summary>
    /// Same conversion rules as the Pa variant, but driven by the Draft1 setting and with mbar as
    /// the untouched unit.
    /// </summary>
    public class DraftmBarValuesModel : DraftBaseValuesModel
    {
        public DraftmBarValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader)
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            InitSettings();
        }

        private void InitSettings()
        {
            var settingsModel = SettingsModel.GetInstance(Repo);
            // The compound OR can only turn the flag on: a fixed-unit measurement leaves the
            // current value, so once a non-fixed instance raises it on the object returned by
            // GetInstance, this code never lowers it.
            settingsModel.IsDraft1Visible |= !MeasurementID.IsFixedUnitID;
            // Fixed-unit measurements stay in mbar, which GetCalcValue returns unchanged; others
            // take the unit from Draft1.Value.
            UnitForDraft = MeasurementID.IsFixedUnitID ? EUnitConvertDraft.mbar : settingsModel.Draft1.Value;
        }

        /// <summary>
        /// mbar is the unconverted source unit and hits the default pass-through in GetCalcValue.
        /// </summary>
        protected override EUnitConvertDraft UnitForDraftOrg { get { return EUnitConvertDraft.mbar; } }

        /// <summary>
        /// Input is taken as hPa; mbar and unlisted units are returned unchanged.
        /// </summary>
        protected override double GetCalcValue(double value)
        {
            switch (UnitForDraft)
            {
                case EUnitConvertDraft.Pa:
                    return value.ToDoubleOrNan().FromHPaToPa();
                case EUnitConvertDraft.inH2O:
                    return value.ToDoubleOrNan().FromHPaToInH2O();
                case EUnitConvertDraft.cmH2O:
                    return value.ToDoubleOrNan().FromHPaToCmH2O();
                case EUnitConvertDraft.inHg:
                    return value.ToDoubleOrNan().FromHPaToInHg();
                case EUnitConvertDraft.kPa:
                    return value.ToDoubleOrNan().FromHPaTokPa();
                case EUnitConvertDraft.mmH2O:
                    return value.ToDoubleOrNan().FromHPaToMmH2O();
                case EUnitConvertDraft.mmHg:
                    return value.ToDoubleOrNan().FromHPaToMmHg();
                case EUnitConvertDraft.PSI:
                    return value.ToDoubleOrNan().FromHPaToPsi();
                case EUnitConvertDraft.MPa:
                    return value.ToDoubleOrNan().FromHPaToMPa();
                default:
                    return value;
            }
        }

        public override bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, SettingsModel settingsModel)
        {
            if (base.UpdateUnit(unitLoader, settingsModel))
            {
                // Draft1, not Draft as in the hPa variant, supplies the new unit, so the two draft
                // models can show different units.
                UnitForDraft = settingsModel.Draft1.Value;
                UpdateUnitWith(unitLoader, UnitForDraft);
            }
            // Runs regardless of the base result, converting the newest raw reading into the
            // current unit; a null or empty ValueList skips it.
            if (ValueList?.Count > 0)
            {
                SetFormatedValue(ValueList.LastOrDefault().Value);
            }
            return true;
        }

        public override string GetFormatedValue(double value, uint digits)
        {
            // Digits per unit match the Pa variant; mbar is not listed, so it keeps the passed-in
            // digits.
            switch (UnitForDraft)
            {
                case EUnitConvertDraft.Pa:
                    digits = 1;
                    break;
                case EUnitConvertDraft.inH2O:
                    digits = 3;
                    break;
                case EUnitConvertDraft.cmH2O:
                    digits = 2;
                    break;
                case EUnitConvertDraft.inHg:
                    digits = 3;
                    break;
                case EUnitConvertDraft.kPa:
                    digits = 3;
                    break;
                case EUnitConvertDraft.mmH2O:
                    digits = 1;
                    break;
                case EUnitConvertDraft.mmHg:
                    digits = 2;
                    break;
                case EUnitConvertDraft.PSI:
                    digits = 3;
                    break;
                case EUnitConvertDraft.MPa:
                    digits = 6;
                    break;
            }

            return base.GetFormatedValue(value, digits);
        }
    }
}
