/*
 * Draft measurement whose display unit can differ from the unit it was recorded in. UnitForDraft
 * selects that unit. While it differs from UnitForDraftOrg, GetValueList and GetAverageList return
 * the converted lists instead of the raw ones. Min, max and the formatted texts pass through
 * GetCalcValue on the way out, while stored samples stay raw. UpdateUnitWith sets the unit name to
 * the table entry whose Number is chosen for the given draft unit.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DadexModels.Model.UnitConvertionModels
{
    public abstract class DraftBaseValuesModel : CalcValuesModel
    {
        private EUnitConvertDraft _unitForDraft;

        protected DraftBaseValuesModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader, XmlResourceLoader<MeasureData> measureLoader) : base(repo, measurementID, unitLoader, measureLoader)
        {
        }

        /// <summary>
        /// Only UnitForDraft decides here. With a non-fixed unit ID and the original draft unit,
        /// the raw lists are returned even though converted lists are still built.
        /// </summary>
        public override IList<DateValue> GetValueList => UnitForDraft == UnitForDraftOrg ? (IList<DateValue>)ValueList : CalcValueList;

        public override IList<DateValue> GetAverageList => UnitForDraft == UnitForDraftOrg ? (IList<DateValue>)AverageList : CalcAverageList;

        protected EUnitConvertDraft UnitForDraft
        {
            get => _unitForDraft;
            set
            {
                // Both converted lists are cleared on a unit change, so they are rebuilt in the new
                // unit.
                if (Set(ref _unitForDraft, value))
                {
                    CalcValueList = null;
                    CalcAverageList = null;
                }

            }
        }

        /// <summary>
        /// Converted lists are kept when the draft unit differs or the unit ID is not fixed.
        /// </summary>
        protected override bool IsOriginalUnit => UnitForDraft == UnitForDraftOrg && base.IsOriginalUnit;

        /// <summary>
        /// It has no setter, so the value is the enum default unless a subtype overrides it.
        /// </summary>
        protected virtual EUnitConvertDraft UnitForDraftOrg { get; }


        public override double MinValue
        {
            get
            {
                // Stored raw and converted on each read; the setter below stores the value as
                // given.
                return GetCalcValue(base.MinValue); 
            }
            protected set
            {
                base.MinValue = value;
            }
        }

        public override double MaxValue
        {
            get
            {
                return GetCalcValue(base.MaxValue); 
            }
            protected set
            {
                base.MaxValue = value;
            }
        }

        public override string GetFormatedValue(double value)
        {
            // Routes through the two-argument overload, so a formatting exception yields "---".
            return GetFormatedValue(value, Digits);
        }


        public void UpdateUnitWith(XmlResourceLoader<UnitData> unitLoader, EUnitConvertDraft unitForDraft)
        {
            // Each draft unit maps to one Number in the unit table; a Number missing from the
            // table leaves Unit null.
            switch (unitForDraft)
            {
                case EUnitConvertDraft.p:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(70))?.Name;
                        break;
                    }

                case EUnitConvertDraft.mmH2O:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(77))?.Name;
                        break;
                    }

                case EUnitConvertDraft.mmHg:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(72))?.Name;
                        break;
                    }

                case EUnitConvertDraft.Pa:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(79))?.Name;
                        break;
                    }

                case EUnitConvertDraft.inH2O:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(78))?.Name;
                        break;
                    }

                case EUnitConvertDraft.mbar:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(73))?.Name;
                        break;
                    }

                case EUnitConvertDraft.mmWS:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(74))?.Name;
                        break;
                    }

                case EUnitConvertDraft.inChWS:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(71))?.Name;
                        break;
                    }

                case EUnitConvertDraft.inWS:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(76))?.Name;
                        break;
                    }

                case EUnitConvertDraft.kPa:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(80))?.Name;
                        break;
                    }

                case EUnitConvertDraft.Torr:
                    {
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals(82))?.Name;
                        break;
                    }
                default:
                    {
                        // Any other draft unit uses the measurement's own unit ID, matched by
                        // Number as UpdateUnit does for fixed units.
                        Unit = unitLoader.XMLFields.Unit.FirstOrDefault(n => n.Number.Equals((int)MeasurementID.UnitID))?.Name;
                        break;
                    }
            }
        }

        protected override void SetFormatedValue(double value)
        {
            // The value is converted before formatting, so FormatedValue and the ring text show
            // the draft unit while ValueList keeps the raw sample.
            base.SetFormatedValue(GetCalcValue(value));
        }

        protected override void SetFormatedValueAvg(double value)
        {
            base.SetFormatedValueAvg(GetCalcValue(value));
        }
    }
}
