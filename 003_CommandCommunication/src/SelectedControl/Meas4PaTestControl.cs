/*
 * The default table holds the same nine IDs as the no-change selections plus 60, and the graph
 * shows 60 and 56. Changes and the purge limit are disallowed and fuel and O2 reference are
 * hidden, while the medium stays unavailable as in the base class.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class Meas4PaTestControl : BaseSelectedControl
    {
        public Meas4PaTestControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> {346, 348, 70, 56, 350, 352, 354, 356, 358, 60};
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 60, 56 };
        }

        public override bool IsO2RefVisible { get { return false; } }
        public override bool IsChangeAllowed { get { return false; } }

        public override bool IsPurgeLimitAllowed { get { return false; } }

        public override bool IsFuelVisible { get { return false; } }

    }
}
