/*
 * Pairs a Modbus value with an integer address; both are fixed at construction and exposed
 * read-only.
 */
using SELROVIA.Modbus.Interfaces;

namespace SELROVIA.Modbus.Models
{
    public class UpdateHelper
    {
        public UpdateHelper(IModbusValue command, int address)
        {
            Command = command;
            Address = address;
        }

        public IModbusValue Command { get; }
        public int Address { get; }
    }
}
