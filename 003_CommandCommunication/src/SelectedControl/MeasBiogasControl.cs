/*
 * Inherits MeasCombustionControl's six table and two graph defaults and only hides fuel and O2
 * reference. Its stored selection keys still use its own class name.
 */
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasBiogasControl : MeasCombustionControl
    {
        public MeasBiogasControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        public override bool IsFuelVisible { get { return false; } }

        public override bool IsO2RefVisible { get { return false; } }
    }
}
