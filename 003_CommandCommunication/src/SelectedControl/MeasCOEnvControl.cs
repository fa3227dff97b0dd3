/*
 * Combustion selection with the same defaults as MeasCombustionControl: six table IDs and graph
 * IDs 20 and 22, with all base flags unchanged. As its own class, it stores its selection under
 * its own keys.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class MeasCOEnvControl : BaseCombustionControl
    {
        public MeasCOEnvControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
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
