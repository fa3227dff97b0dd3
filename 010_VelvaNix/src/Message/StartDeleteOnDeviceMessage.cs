/*
 * MvvmLight message carrying a LiveMeasurementContainer that is settable and null until assigned.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Model;

namespace VelvaNix.Message
{
    public class StartDeleteOnDeviceMessage : MessageBase
    {
        public LiveMeasurementContainer Container { get; set; }
    }
}
