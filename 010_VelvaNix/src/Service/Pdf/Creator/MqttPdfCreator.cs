using MqttCommunication.Devices;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Report of a saved MQTT measurement (written by PdfMqttWriter).
    /// </summary>
    public class MqttPdfCreator : MeasurementPdfCreator
    {
        public MqttPdfCreator(SavedMqttDevice device) : base(device)
        {
        }
    }
}
