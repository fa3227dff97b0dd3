using System;
using System.Collections.Generic;
using System.Linq;

namespace Tools.Helper
{
    /// <summary>
    /// Modbus registers to numbers. A device sends a 32-bit value high word first; the Modbus code
    /// (ModbusAddressHelper) hands the registers over reversed, low word first, so that each
    /// register as two bytes low byte first gives the value's bytes in BitConverter order.
    /// </summary>
    public static class BitConverterHelper
    {
        public static byte[] GetBytes(IEnumerable<ushort> registers) => registers.SelectMany(BitConverter.GetBytes).ToArray();

        public static short GetInt16Value(List<ushort> registers) => (short)registers[0];

        public static int GetInt32Value(List<ushort> registers) => BitConverter.ToInt32(GetBytes(registers), 0);

        public static uint GetUInt32Value(List<ushort> registers) => BitConverter.ToUInt32(GetBytes(registers), 0);

        public static float GetFloatValue(List<ushort> registers) => BitConverter.ToSingle(GetBytes(registers), 0);
    }
}
