/*
 * An exception that carries a reason text together with the request time and a current time
 * supplied by the caller, all set once in the constructor.
 */
using System;

namespace SELROVIA.Modbus.Exceptions
{
    public class ModbusNoDataException : Exception
    {
        public DateTime RequestDate { get; }
        public DateTime CurrentDate { get; }
        public string Reason { get; }

        public ModbusNoDataException(string reason, DateTime requestDate, DateTime currentDate)
        {
            Reason = reason;
            RequestDate = requestDate;
            CurrentDate = currentDate;
        }
    }
}
