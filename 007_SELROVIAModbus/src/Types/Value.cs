using System.Collections.Generic;

namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// One value of a device description. A device gives its Address (and ValueID); the entry of
    /// the same ValueID in Values.json gives name, unit, digits and type. Type is the value class:
    /// Int16ModbusValue, Int32ModbusValue, UInt32ModbusValue, FloatModbusValue, HexModbusValue, or
    /// for the firmware update DeleteFile, WriteFilename, WriteFileSize, WriteFileContent,
    /// WrittenBytes, GetErrors.
    /// </summary>
    public class Value
    {
        public int ValueID { get; set; }

        public int? Address { get; set; }

        /// <summary>
        /// Registers of a firmware-update value.
        /// </summary>
        public int? Length { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public int? Digits { get; set; }

        public string Type { get; set; }

        public ConvertHelper ConvertHelper { get; set; }

        /// <summary>
        /// The flags of a status word (HexModbusValue).
        /// </summary>
        public List<Status> Status { get; set; }

        /// <summary>
        /// Fills in what the other value leaves unset from this one.
        /// </summary>
        public void CopyTo(Value value)
        {
            value.Length = value.Length ?? Length;
            value.Name = value.Name ?? Name;
            value.Unit = value.Unit ?? Unit;
            value.Digits = value.Digits ?? Digits;
            value.Type = value.Type ?? Type;
            value.ConvertHelper = value.ConvertHelper ?? ConvertHelper;
            value.Status = value.Status ?? Status;
        }
    }
}
