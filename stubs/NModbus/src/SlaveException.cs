// Stand-in for NModbus4's Modbus.SlaveException, written from the callers in 007_SELROVIAModbus:
// thrown when the device answers with a Modbus exception response (function | 0x80, exception code).
using System;

namespace Modbus
{
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base($"Modbus exception response from slave {slaveAddress}: function {functionCode}, exception code {slaveExceptionCode}.")
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode { get; }

        /// <summary>2: illegal data address, 6: slave device busy, ...</summary>
        public byte SlaveExceptionCode { get; }
    }
}
