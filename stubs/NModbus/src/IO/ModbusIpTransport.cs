// Stand-in for NModbus4's Modbus TCP transport, written from the callers in 007_SELROVIAModbus
// (ModbusIpMaster.CreateIp(TcpClient)): MBAP header = transaction id, protocol id 0, length, unit id.
// A read time-out ends in the IOException of the NetworkStream.
using System.IO;
using System.Net.Sockets;

namespace Modbus.IO
{
    internal sealed class ModbusIpTransport : ModbusTransport
    {
        private readonly TcpClient _tcpClient;
        private ushort _transactionId;

        internal ModbusIpTransport(TcpClient tcpClient) => _tcpClient = tcpClient;

        private NetworkStream Stream => _tcpClient.GetStream();

        public override int ReadTimeout { get => Stream.ReadTimeout; set => Stream.ReadTimeout = value; }

        public override int WriteTimeout { get => Stream.WriteTimeout; set => Stream.WriteTimeout = value; }

        internal override byte[] Exchange(byte slaveAddress, byte[] requestPdu)
        {
            var stream = Stream;
            unchecked { _transactionId++; }
            var frame = new byte[7 + requestPdu.Length];
            frame[0] = (byte)(_transactionId >> 8);
            frame[1] = (byte)_transactionId;
            // frame[2..3]: protocol id 0 (Modbus)
            frame[4] = (byte)((requestPdu.Length + 1) >> 8);
            frame[5] = (byte)(requestPdu.Length + 1);
            frame[6] = slaveAddress;
            requestPdu.CopyTo(frame, 7);
            stream.Write(frame, 0, frame.Length);

            while (true)
            {
                var header = ReadExactly(stream.Read, 7);
                int length = header[4] << 8 | header[5];
                if (header[2] != 0 || header[3] != 0 || length < 2)
                    throw new IOException("Response with a bad MBAP header.");
                var pdu = ReadExactly(stream.Read, length - 1);
                // An answer to an earlier, timed-out try is skipped.
                if ((header[0] << 8 | header[1]) != _transactionId)
                    continue;
                if (header[6] != slaveAddress)
                    throw new IOException($"Response from unit {header[6]} to a request for unit {slaveAddress}.");
                return pdu;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _tcpClient.Close();
        }
    }
}
