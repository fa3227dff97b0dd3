/*
 * Control variant with no default table or graph values. It switches off IsChangeAllowed,
 * IsStopAllowed, IsSaveAllowed, IsPurgeLimitAllowed and IsFuelVisible, allows only the one-second
 * interval, and reports ItemVisibility.Zeroing.
 */
using CommandCommunication.Types;

namespace CommandCommunication.SelectedControl
{
    public class StartZeroControl : BaseSelectedControl
    {
        public StartZeroControl(Interface.IMeasurementContainer container, Interface.ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID)
            : base(container, repo, selectedValueUpdateToken, controlsID) { }

        protected override System.Collections.Generic.List<int> GetDefaultTableIDs()
        {
            return new System.Collections.Generic.List<int>() { };
        }

        protected override System.Collections.Generic.List<int> GetDefaultGraphIDs()
        {
            return new System.Collections.Generic.List<int>() { };
        }

        /// <summary>
        /// Unlike NoMeasAvailableControl, this class does not override IsStartVisible or
        /// IsO2RefVisible, so both keep their base values, while IsStopAllowed is turned off.
        /// </summary>
        public override bool IsChangeAllowed
        {
            get { return false; }
        }

        public override bool IsStopAllowed
        {
            get { return false; }
        }

        public override bool IsSaveAllowed
        {
            get { return false; }
        }

        public override bool IsPurgeLimitAllowed
        {
            get { return false; }
        }

        public override bool IsFuelVisible
        {
            get { return false; }
        }

        public override bool IsOnlyOneSecondIntervalAllowed
        {
            get { return true; }
        }

        public override ItemVisibility IsItemVisible
        {
            get { return ItemVisibility.Zeroing; }
        }
    }
}
