/*
 * Represents a control stored with a date and a measurement, built either from a plain control
 * plus those values or from a done control, under the header DATABASE.
 */
namespace VelvaNix.Model
{
    using System;

    using DadexModels.Model;
    using DadexModels.Model.Commands;

    /// <summary>
    /// Saved control from database.
    /// </summary>
    public class CymemexSavedControl : CymemexBaseControl
    {
        public CymemexSavedControl(ControlsControl controlsControl, DateTime date, MeasurementDateContainer measurement)
        {
            Copy(controlsControl);
            Date = date;
            Measurement = measurement;
        }

        public CymemexSavedControl(CymemexDoneControl controlsControl)
        {
            Copy(controlsControl);
            Date = controlsControl.Date;
            Measurement = controlsControl.Measurement;
        }

        public override string Header => "DATABASE";
    }
}
