/*
 * Same table and graph defaults as MeasPreasure, but it overrides no flags, so the purge limit,
 * fuel and O2 reference keep the base values.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasSavReglerControl : BaseSelectedControl
    {
        public MeasSavReglerControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> { 366, 368, 370, 372, 374 };
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 366, 368};
        }
    }
}
