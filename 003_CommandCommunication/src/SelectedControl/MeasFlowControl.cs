/*
 * Table defaults to IDs 60, 54 and 56, and the graph to 60 and 54. Fuel, O2 reference and the
 * purge limit are turned off, while changing, stopping and saving keep the base defaults.
 */
using CommandCommunication.Interface;
using System.Collections.Generic;

namespace CommandCommunication.SelectedControl
{
    public class MeasFlowControl : BaseSelectedControl
    {
        public MeasFlowControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> { 60, 54, 56 };
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 60, 54 };
        }

        public override bool IsFuelVisible { get { return false; } }

        public override bool IsPurgeLimitAllowed { get { return false; } }

        public override bool IsO2RefVisible { get { return false; } }
    }
}
