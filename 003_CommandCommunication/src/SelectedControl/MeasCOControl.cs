/*
 * Combustion selection whose table defaults to IDs 20, 22 and 24 and whose graph shows only 24,
 * the same ID the base class reads for the purge-limit check.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasCOControl : BaseCombustionControl
    {
        public MeasCOControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> {20, 22, 24};
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int>{ 24 };
        }
    }
}
