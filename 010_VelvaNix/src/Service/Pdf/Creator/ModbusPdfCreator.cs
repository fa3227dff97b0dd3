using SELROVIA.Modbus.Devices;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Report of a saved Modbus measurement (written by PdfModbusWriter).
    /// </summary>
    public class ModbusPdfCreator : MeasurementPdfCreator
    {
        public ModbusPdfCreator(BaseSavedModbusDevice device) : base(device)
        {
        }
    }
}
