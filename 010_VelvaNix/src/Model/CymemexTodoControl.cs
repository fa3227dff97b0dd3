/*
 * Wraps a control still to be tested. Only the inherited fields are copied, so Date and
 * Measurement stay null.
 */
namespace VelvaNix.Model
{
    /// <summary>
    /// CymemexControl that needs testing.
    /// </summary>
    public class CymemexTodoControl : CymemexBaseControl
    {
        public CymemexTodoControl(ControlsControl controlsControl)
        {
            Copy(controlsControl);
        }

        public override string Header => "TODO";
    }
}
