using System.Collections.Generic;
using MqttCommunication.Devices;
using VelvaNix.Properties;
using VelvaNix.Service.Pdf.Writer;

// Declared in VelvaNix.PdfService.Pdf.Writer, the namespace BasePdfCreator names it by.
namespace VelvaNix.PdfService.Pdf.Writer
{
    /// <summary>
    /// Report of a saved MQTT measurement: the device block, then the averaging block, table,
    /// comment and graph of PdfMeasurementWriter, as PdfModbusWriter does for Modbus.
    /// </summary>
    public class PdfMqttWriter : PdfMeasurementWriter
    {
        public PdfMqttWriter(SavedMqttDevice device, IncludeProperties includeProperties) : base(device, includeProperties)
        {
        }

        protected override void AddMeasurementInfo()
        {
            var device = (SavedMqttDevice)Container;
            Add1ColsBlock(true);

            AddTo1ColsBlock(new List<string> { $"{Resources.DeviceType}:" });
            AddTo1ColsBlock(new List<string> { device.GetDescription() ?? "unknown" });

            base.AddMeasurementInfo();
        }
    }
}
