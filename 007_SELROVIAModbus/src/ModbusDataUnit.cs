/*
 * One register block request for a slave: a start address and a length in registers. Data stays
 * null until filled, and SetReceivedData slices it by register offset.
 */
using System.Collections.Generic;

namespace SELROVIA.Modbus
{
    public class ModbusDataUnit
    {
        public int SlaveID { get; set; }
        public int StartAddress { get; set; }
        public int Lenght { get; set; }
        public List<ushort> Data { get; set; }


        public ModbusDataUnit(int slaveID, int startAddress, int lenght)
        {
            SlaveID = slaveID;
            StartAddress = startAddress;
            Lenght = lenght;
        }
    }
}
