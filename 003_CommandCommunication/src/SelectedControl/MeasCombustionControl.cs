/*
 * Combustion selection with six default table IDs and graph IDs 20 and 22; every flag keeps the
 * base default. MeasBiogasControl derives from it.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasCombustionControl : BaseCombustionControl
    {
        public MeasCombustionControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> {20, 22, 24, 26, 28, 30};
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> { 20, 22 };
        }
    }
}
