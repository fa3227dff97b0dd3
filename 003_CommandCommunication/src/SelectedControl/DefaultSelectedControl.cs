/*
 * Overrides no flags, so every base-class default applies. The table defaults to six value IDs and
 * the graph to the first two of them, 20 and 22.
 */
using System.Collections.Generic;
using CommandCommunication.Interface;

namespace CommandCommunication.SelectedControl
{
    public class DefaultSelectedControl : BaseSelectedControl
    {
        public DefaultSelectedControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        protected override List<int> GetDefaultTableIDs()
        {
            return new List<int> {20, 22, 24, 26, 28, 30};
        }

        protected override List<int> GetDefaultGraphIDs()
        {
            return new List<int> {20, 22};
        }
    }
}
