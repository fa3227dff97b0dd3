namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// What a Modbus value is built from: its registers, name, unit, digits and conversion.
    /// </summary>
    public class ModbusValueProperty
    {
        public int Address { get; set; }

        public int Length { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public int Digits { get; set; }

        public ConvertHelper ConvertHelper { get; set; }
    }
}
