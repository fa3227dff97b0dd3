/*
 * Formats saved draft values with a decimal count set at construction, falling back to the
 * measurement's own decimal places.
 */
using System.Dynamic;
using ClientModels.Interfaces;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;

namespace DadexModels.Model.UnitConvertionModels
{
    public class SavedDraftValuesModel : MeasurementValueModel
    {
        private readonly int _digits;

        public SavedDraftValuesModel(
            IClientRepository repo,
            MeasurementID32 measurementID,
            XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader,
            int digits = -1
            )
            : base(repo, measurementID, unitLoader, measureLoader)
        {
            _digits = digits;
        }

        public override uint Digits
        {
            get
            {
                // Any negative count, including the default -1, uses MeasurementID.DecimalPlaces;
                // e.g. digits 3 gives StrFormat "F3", fixed-point with three decimals.
                return _digits <= -1 ? MeasurementID.DecimalPlaces : (uint) _digits;
            }
        }

        public override string StrFormat { get { return $"F{Digits}"; } }
    }
}
