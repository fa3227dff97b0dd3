/*
 * Immutable record of a Modbus failure, holding the reason, an optional request time and the time
 * it was recorded.
 */
using System;
using CommandCommunication.Message;
using CommandCommunication.Types;

namespace SELROVIA.Modbus.Devices
{
    public class ModbusError
    {
        public ModbusError(string reason, DateTime? requestdate, DateTime currentDate)
        {
            Reason = reason;
            RequestDate = requestdate;
            CurrentDate = currentDate;
        }
        /// <summary>
        /// Has no request date and stamps the local current time.
        /// </summary>
        public ModbusError(string reason) : this(reason, null, DateTime.Now)
        {
            
        }

        public DateTime? RequestDate { get; }
        public DateTime CurrentDate { get; }

        public string Reason { get; }
    }


}
