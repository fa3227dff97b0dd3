using SELROVIA.Tools.Interfaces;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// A measured quantity as the device names it, packed into one 32-bit word: MeasurementID in
    /// bits 0-15, UnitID in bits 16-23, DecimalPlaces in bits 24-27, Flag (the unit is fixed) in
    /// bit 28, Reserved in bits 29-31.
    /// </summary>
    public struct MeasurementID32 : IMeasurementID32
    {
        public uint Data { get; set; }

        public uint MeasurementID => Data & 0xFFFF;

        public uint UnitID => (Data >> 16) & 0xFF;

        public uint DecimalPlaces => (Data >> 24) & 0x0F;

        public uint Flag => (Data >> 28) & 0x01;

        public uint Reserved => Data >> 29;

        public bool IsFixedUnitID => Flag != 0;
    }
}
