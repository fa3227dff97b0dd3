/*
 * Defines two MVVM Light messages: one carries a measurement index with an optional count, and the
 * other is a parameterless start signal.
 */
using GalaSoft.MvvmLight.Messaging;

namespace SELROVIA.Modbus.Message
{
    public class LoadMeasurementMessage : MessageBase
    {
        public int Index { get; private set; }

        public int? Count { get; private set; }

        public LoadMeasurementMessage(int index, int? count = null)
        {
            Index = index;
            Count = count;
        }
    }

    public class LoadMeasurementStartMessage
    {
        public LoadMeasurementStartMessage()
        {
        }
    }
}
