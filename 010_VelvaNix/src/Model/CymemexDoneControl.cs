/*
 * Marks a saved control as tested by copying its inherited fields, date and measurement under the
 * header DONE.
 */
namespace VelvaNix.Model
{
    /// <summary>
    /// CymemexControll that has already been tested.
    /// </summary>
    public class CymemexDoneControl : CymemexBaseControl
    {
        public CymemexDoneControl(CymemexSavedControl controlsControl)
        {
            Copy(controlsControl);
            Date = controlsControl.Date;
            Measurement = controlsControl.Measurement;
        }

        public override string Header => "DONE";
    }
}
