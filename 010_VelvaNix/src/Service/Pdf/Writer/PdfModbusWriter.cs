/*
 * Writes the measurement section for a saved Modbus device, adding a device type row before the
 * averaging info that the base class writes; the rest of the report comes unchanged from the base
 * writer.
 */
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.Service.Pdf;
using SELROVIA.Modbus.Devices;
using VelvaNix.ViewModel;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfModbusWriter : PdfMeasurementWriter
    {
        public PdfModbusWriter(BaseSavedModbusDevice device, PdfService.Pdf.IncludeProperties includeProperties) : base(device, includeProperties)
        {
        }

        protected override void AddMeasurementInfo()
        {
            var device = (BaseSavedModbusDevice)Container;
            // The device type block comes first, so it appears before any averaging block the base
            // call adds.
            Add1ColsBlock(true);

            AddTo1ColsBlock(new List<string> {$"{Resources.DeviceType}:"});
            // A device without a description is shown as "unknown".
            AddTo1ColsBlock(new List<string> { device.GetDescription() ?? "unknown" });

            base.AddMeasurementInfo();
        }
    }
}
