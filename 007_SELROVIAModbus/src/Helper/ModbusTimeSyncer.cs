/*
 * Holds no state or behaviour; it has only a parameterless constructor.
 */
using System.Net.NetworkInformation;

namespace SELROVIA.Modbus.Helper
{
    public sealed class ModbusTimeSyncer
    {
        public ModbusTimeSyncer()
        {
        }
    }
}
