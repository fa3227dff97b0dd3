// Stand-in for NModbus4's Modbus RTU transport, written from the callers in 007_SELROVIAModbus
// (ModbusSerialMaster.CreateRtu(SerialPort)): frame = slave, PDU, CRC-16/Modbus (low byte first).
// A read time-out ends in the TimeoutException of the SerialPort.
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;

// The RTU framing is checked by the tests on bytes they make.
[assembly: InternalsVisibleTo("VelvaNix.Tests")]

namespace Modbus.IO
{
    internal sealed class ModbusRtuTransport : ModbusTransport
    {
        private readonly SerialPort _serialPort;

        internal ModbusRtuTransport(SerialPort serialPort) => _serialPort = serialPort;

        public override int ReadTimeout { get => _serialPort.ReadTimeout; set => _serialPort.ReadTimeout = value; }

        public override int WriteTimeout { get => _serialPort.WriteTimeout; set => _serialPort.WriteTimeout = value; }

        internal override byte[] Exchange(byte slaveAddress, byte[] requestPdu)
        {
            // Bytes left from an earlier, broken answer are dropped before the request goes out.
            _serialPort.DiscardInBuffer();
            var frame = ModbusRtuFrame.Build(slaveAddress, requestPdu);
            _serialPort.Write(frame, 0, frame.Length);
            return ModbusRtuFrame.ReadResponse(count => ReadExactly(_serialPort.Read, count), slaveAddress);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _serialPort.Dispose();
        }
    }

    /// <summary>RTU framing: request frame, response length by function code, CRC check.</summary>
    internal static class ModbusRtuFrame
    {
        internal static byte[] Build(byte slaveAddress, byte[] pdu)
        {
            var frame = new byte[pdu.Length + 3];
            frame[0] = slaveAddress;
            pdu.CopyTo(frame, 1);
            ushort crc = Crc16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }

        /// <summary>Reads one response frame through read(count) and returns its PDU.</summary>
        internal static byte[] ReadResponse(Func<int, byte[]> read, byte slaveAddress)
        {
            var head = read(2);
            byte function = head[1];
            byte[] body;
            if ((function & 0x80) != 0)
                body = read(1); // exception code
            else if (function == 4)
            {
                var count = read(1);
                var registers = read(count[0]);
                body = new byte[1 + registers.Length];
                body[0] = count[0];
                registers.CopyTo(body, 1);
            }
            else if (function == 16)
                body = read(4); // start address and quantity
            else
                throw new IOException($"Response with function {function}, which this master does not send.");

            var crcBytes = read(2);
            var frame = new byte[2 + body.Length];
            head.CopyTo(frame, 0);
            body.CopyTo(frame, 2);
            ushort crc = Crc16(frame, frame.Length);
            if (crcBytes[0] != (byte)crc || crcBytes[1] != (byte)(crc >> 8))
                throw new IOException("Response CRC does not match.");
            if (head[0] != slaveAddress)
                throw new IOException($"Response from slave {head[0]} to a request for slave {slaveAddress}.");

            var pdu = new byte[1 + body.Length];
            pdu[0] = function;
            body.CopyTo(pdu, 1);
            return pdu;
        }

        /// <summary>CRC-16/Modbus: polynomial 0xA001 (reflected 0x8005), start 0xFFFF.</summary>
        internal static ushort Crc16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
