/*
 * Same defaults and flags as BaseTrgiSelectedControl, but derived directly from
 * BaseSelectedControl: nine table IDs and graph IDs 70 and 56. Changes and the purge limit are
 * disallowed, fuel and O2 reference are hidden, and a medium is available. IsTrType keeps the base
 * value None.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasAbwasserDWAControl : BaseSelectedControl
    {
        public MeasAbwasserDWAControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> { 346, 348, 70, 56, 350, 352, 354, 356, 358 };
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 70, 56 };
        }
        public override bool IsChangeAllowed { get { return false; } }

        public override bool IsPurgeLimitAllowed { get { return false; } }

        public override bool IsFuelVisible { get { return false; } }

        public override bool IsO2RefVisible { get { return false; } }

        public override bool IsMediumAvailable { get { return true; } }
    }
}
