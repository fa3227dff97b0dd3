/*
 * Start30sMWControl overrides nothing, so it behaves exactly like MeasCombustionControl under its
 * own type.
 */
using CommandCommunication.Types;

namespace CommandCommunication.SelectedControl
{
    public class Start30sMWControl : MeasCombustionControl
    {
        public Start30sMWControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }
    }
}
