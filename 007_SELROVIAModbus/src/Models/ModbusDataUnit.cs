/*
 * Describes one block of registers for a slave: its address range plus optional register data.
 */
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus.Models
{
  public class ModbusDataUnit
  {
    public ModbusDataUnit(int slaveID, int startAddress, int length)
    {
      SlaveID = slaveID;
      StartAddress = startAddress;
      Length = length;
    }

    public ModbusDataUnit(int slaveID, int startAddress, int length, ushort[] data) : this(slaveID, startAddress, length)
    {
      if (data != null)
      {
        SetData(data);
      }
    }

    public int SlaveID { get; set; }
    public int StartAddress { get; set; }
    public int Length { get; set; }
    public List<ushort> Data { get; private set; }

    /// <summary>
    /// One past the last register: start 100 with length 2 gives 102.
    /// </summary>
    public int EndAddress => StartAddress + Length;

    /// <summary>
    /// Copies into a new list; Data stays null until this is called, and its count is not checked
    /// against Length.
    /// </summary>
    public void SetData(ushort[] data) => Data = data.ToList();

    public override string ToString() => $"SlaveID: {SlaveID}, Startaddr: {StartAddress}, Endaddr: {EndAddress}, Length: {Length}";
  }
}
