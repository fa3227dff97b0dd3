/*
 * The timeout case of the no-data exception; all arguments pass straight to the base.
 */
using System;

namespace SELROVIA.Modbus.Exceptions
{
    public class ModbusTimeoutException: ModbusNoDataException
    {
        public ModbusTimeoutException(string reason, DateTime requestDate, DateTime currentDate) : base(reason, requestDate, currentDate)
        {
        }
    }
}
