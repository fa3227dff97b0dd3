/*
 * Holds a saved measurement for the BaseCSVCreator pipeline; both overrides throw
 * NotImplementedException whenever the base class calls them.
 */
using System;

namespace VelvaNix.Helper
{
    public class ExcelTemplateHelper : BaseCSVCreator
    {
        public ExcelTemplateHelper(DadexModels.Model.SavedMeasurementContainer measurement)
        {
            this.Measurement = measurement;
        }

        private DadexModels.Model.MeasurementContainer Measurement { get; set; }

        protected override void AddData()
        {
            throw new NotImplementedException();
        }

        protected override void MakeMeasureValues()
        {
            throw new NotImplementedException();
        }
    }
}
