/*
 * Table defaults to IDs 366 to 374 in steps of two, and the graph to 366 and 368. Fuel, O2
 * reference and the purge limit are turned off; the other flags keep the base defaults.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasPreasure : BaseSelectedControl
    {
        public MeasPreasure(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> { 366, 368, 370, 372, 374 };
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 366, 368 };
        }

        public override bool IsFuelVisible { get { return false; } }

        public override bool IsPurgeLimitAllowed { get { return false; } }

        public override bool IsO2RefVisible { get { return false; } }

    }
}
