using DatabaseClasses;

namespace SELROVIA.Modbus.Interfaces
{
    /// <summary>
    /// Storage of the Modbus connections (ModbusConnectionModel rows); the program's repository
    /// implements it.
    /// </summary>
    public interface IModbusRepository : IBaseRepository
    {
    }
}
