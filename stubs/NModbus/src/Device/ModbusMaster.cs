// Stand-in for NModbus4's Modbus.Device masters, written from the callers in 007_SELROVIAModbus:
// ModbusIpMaster.CreateIp(TcpClient), ModbusSerialMaster.CreateRtu(SerialPort), ReadInputRegistersAsync
// (function 04), WriteMultipleRegistersAsync (function 16), Transport and Dispose.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading.Tasks;
using Modbus.IO;

namespace Modbus.Device
{
    public abstract class ModbusMaster : IDisposable
    {
        private const byte ReadInputRegistersFunction = 4;
        private const byte WriteMultipleRegistersFunction = 16;

        protected ModbusMaster(ModbusTransport transport) => Transport = transport;

        public ModbusTransport Transport { get; }

        /// <summary>
        /// Unlike NModbus4, which throws ArgumentException for a numberOfPoints of 0 or more than
        /// 125 before sending, this stub does not check the count and sends it to the device as
        /// given.
        /// </summary>
        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            => Task.Run(() => ReadInputRegisters(slaveAddress, startAddress, numberOfPoints));

        /// <summary>
        /// Unlike NModbus4, which throws ArgumentNullException for null data and ArgumentException
        /// for more than 123 registers, this stub does not check the data: a null array fails
        /// inside the task with a NullReferenceException.
        /// </summary>
        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data)
            => Task.Run(() => WriteRegisters(slaveAddress, startAddress, data));

        private ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            var response = Transport.UnicastMessage(slaveAddress,
                new[] { ReadInputRegistersFunction, Hi(startAddress), Lo(startAddress), Hi(numberOfPoints), Lo(numberOfPoints) });
            // response: function, byte count, registers (big-endian)
            if (response.Length < 2 || response[1] != numberOfPoints * 2 || response.Length != 2 + response[1])
                throw new IOException($"Function 04 response holds {response.Length} bytes for {numberOfPoints} registers.");
            var registers = new ushort[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
                registers[i] = (ushort)(response[2 + 2 * i] << 8 | response[3 + 2 * i]);
            return registers;
        }

        private void WriteRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            var request = new byte[6 + data.Length * 2];
            request[0] = WriteMultipleRegistersFunction;
            request[1] = Hi(startAddress);
            request[2] = Lo(startAddress);
            request[3] = Hi((ushort)data.Length);
            request[4] = Lo((ushort)data.Length);
            request[5] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                request[6 + 2 * i] = Hi(data[i]);
                request[7 + 2 * i] = Lo(data[i]);
            }
            var response = Transport.UnicastMessage(slaveAddress, request);
            // response echoes function, start address and quantity
            if (response.Length != 5 || response[1] != request[1] || response[2] != request[2] || response[3] != request[3] || response[4] != request[4])
                throw new IOException("Function 16 response does not echo the written address and quantity.");
        }

        private static byte Hi(ushort value) => (byte)(value >> 8);

        private static byte Lo(ushort value) => (byte)value;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Transport.Dispose();
        }
    }

    /// <summary>Modbus TCP master; disposing it closes the TcpClient.</summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport) { }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient) => new ModbusIpMaster(new ModbusIpTransport(tcpClient));
    }

    /// <summary>Modbus RTU master; disposing it closes the SerialPort.</summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport) { }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort) => new ModbusSerialMaster(new ModbusRtuTransport(serialPort));
    }
}
