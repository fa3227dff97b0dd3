using CommandCommunication.Interface;
using System.Collections.Generic;

namespace CommandCommunication.Message
{
    /// <summary>
    /// Sent when a measurement's values are loaded, so the statistics show them.
    /// </summary>
    public class StatisticMessage
    {
        public StatisticMessage(IList<IMeasureValue> allValues)
        {
            AllValues = allValues;
        }

        public IList<IMeasureValue> AllValues { get; private set; }
    }
}
