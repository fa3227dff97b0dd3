/*
 * Derives from the combustion base but uses the 60, 54, 56 table and 60, 54 graph defaults. It
 * turns off fuel, O2 reference and the purge limit, leaving the other flags at the base defaults.
 */
using CommandCommunication.Interface;
using System.Collections.Generic;

namespace CommandCommunication.SelectedControl
{
    public class MeasHeatCheckControl : BaseCombustionControl
    {
        public MeasHeatCheckControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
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
