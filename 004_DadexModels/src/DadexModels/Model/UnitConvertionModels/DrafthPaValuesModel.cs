/*
 * Draft model whose readings are treated as hPa and whose unit comes from the Draft setting. A
 * fixed-unit measurement is pinned to hPa, which GetCalcValue passes through unchanged; otherwise
 * UpdateUnit replaces the unit when the base update returns true, sets the label through
 * UpdateUnitWith and reformats the latest reading. Conversion and digit choice both switch on
 * UnitForDraft, and the two switches list the same units.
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
    public class DrafthPaValuesModel : DraftBaseValuesModel
    {
        public DrafthPaValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader)
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            InitSettings();
        }

        private void InitSettings()
        {
            var settingsModel = SettingsModel.GetInstance(Repo);
            UnitForDraft = MeasurementID.IsFixedUnitID ? EUnitConvertDraft.hPa : settingsModel.Draft;
        }

        /// <summary>
        /// hPa has no case in GetCalcValue, so it is returned as is.
        /// </summary>
        protected override EUnitConvertDraft UnitForDraftOrg { get { return EUnitConvertDraft.hPa; } }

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
                UnitForDraft = settingsModel.Draft;
                UpdateUnitWith(unitLoader, UnitForDraft);
            }
            // Runs even when the base returned false, so the shown latest value follows the
            // current unit; a null or empty ValueList skips it.
            if (ValueList?.Count > 0)
            {
                SetFormatedValue(ValueList.LastOrDefault().Value);
            }
            return true;
        }

        public override string GetFormatedValue(double value, uint digits)
        {
            // hPa has no case here and keeps the caller's digits; e.g. PSI forces 3 whatever was
            // passed.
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
