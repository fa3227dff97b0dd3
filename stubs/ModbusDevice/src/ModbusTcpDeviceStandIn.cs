// Stand-in for a Modbus logger (the device 007_SELROVIAModbus talks to), written from 007's callers:
// a Modbus TCP server on the address and port given to the constructor (port 0 picks a free one).
// It answers function 04 from its input-register table (exception 02 for addresses it lacks) and
// takes function 16 writes into its holding-register table. When told where the file-transfer
// registers are (the addresses of the device description's DeleteFile, WriteFilename, WriteFileSize,
// WriteFileContent, WrittenBytes and GetErrors values), it receives a file the way 007's
// Firmwareupdate sends it and counts the written bytes in the WrittenBytes input registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ModbusDevice
{
    public class ModbusTcpDeviceStandIn : IDisposable
    {
        private const byte IllegalFunction = 1, IllegalDataAddress = 2, IllegalDataValue = 3;

        private readonly TcpListener _listener;
        private readonly Dictionary<ushort, ushort> _inputRegisters = new Dictionary<ushort, ushort>();
        private readonly Dictionary<ushort, ushort> _holdingRegisters = new Dictionary<ushort, ushort>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly object _lock = new object();
        private FileTransferRegisters _file;
        private readonly List<byte> _fileContent = new List<byte>();
        private byte[] _pendingChunk = new byte[0];
        private uint _writtenBytes;

        public ModbusTcpDeviceStandIn(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(AcceptClientsAsync);
        }

        /// <summary>The port the server listens on.</summary>
        public int Port { get; }

        public string FileName { get; private set; }

        public byte[] FileContent { get { lock (_lock) return _fileContent.ToArray(); } }

        /// <summary>Set when command 2 (update) is written to the DeleteFile register.</summary>
        public bool UpdateStarted { get; private set; }

        public void SetInputRegisters(ushort start, params ushort[] values)
        {
            lock (_lock)
                for (int i = 0; i < values.Length; i++)
                    _inputRegisters[(ushort)(start + i)] = values[i];
        }

        /// <summary>Registers written with function 16; 0 where nothing was written.</summary>
        public ushort[] GetHoldingRegisters(ushort start, int count)
        {
            lock (_lock)
                return Enumerable.Range(start, count).Select(a => _holdingRegisters.TryGetValue((ushort)a, out var v) ? v : (ushort)0).ToArray();
        }

        /// <summary>
        /// Where the file-transfer values sit (their addresses in the device description). 32-bit
        /// values are two registers, high word first; names and content are bytes, first byte high.
        /// WrittenBytes and Errors are also input registers (both start at 0).
        /// </summary>
        public void UseFileTransferRegisters(ushort deleteFile, ushort writeFilename, ushort writeFileSize, ushort writeFileContent, ushort writtenBytes, ushort errors)
        {
            _file = new FileTransferRegisters { DeleteFile = deleteFile, WriteFilename = writeFilename, WriteFileSize = writeFileSize, WriteFileContent = writeFileContent, WrittenBytes = writtenBytes };
            SetInputRegisters(errors, 0, 0);
            SetWrittenBytes(0);
        }

        private async Task AcceptClientsAsync()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync().ConfigureAwait(false); }
                catch (Exception e) when (e is ObjectDisposedException || e is SocketException) { return; }
                lock (_lock) _clients.Add(client);
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        // MBAP header: transaction id, protocol id, length, unit id
                        var header = await ReadExactlyAsync(stream, 7);
                        if (header == null) return;
                        int length = header[4] << 8 | header[5];
                        var request = length > 1 ? await ReadExactlyAsync(stream, length - 1) : null;
                        if (request == null) return;
                        var response = Answer(request);
                        var frame = new byte[7 + response.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((response.Length + 1) >> 8);
                        frame[5] = (byte)(response.Length + 1);
                        frame[6] = header[6];
                        response.CopyTo(frame, 7);
                        await stream.WriteAsync(frame, 0, frame.Length).ConfigureAwait(false);
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
                finally { lock (_lock) _clients.Remove(client); }
            }
        }

        private static async Task<byte[]> ReadExactlyAsync(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                int n = await stream.ReadAsync(buffer, offset, count - offset).ConfigureAwait(false);
                if (n == 0) return null;
                offset += n;
            }
            return buffer;
        }

        /// <summary>Answers one request PDU with a response PDU.</summary>
        private byte[] Answer(byte[] request)
        {
            byte function = request[0];
            if ((function != 4 && function != 16) || request.Length < 5)
                return new byte[] { (byte)(function | 0x80), IllegalFunction };
            ushort start = (ushort)(request[1] << 8 | request[2]);
            int count = request[3] << 8 | request[4];
            lock (_lock)
            {
                if (function == 4)
                {
                    if (count < 1 || count > 125)
                        return new byte[] { 0x84, IllegalDataValue };
                    if (Enumerable.Range(start, count).Any(a => !_inputRegisters.ContainsKey((ushort)a)))
                        return new byte[] { 0x84, IllegalDataAddress };
                    var response = new byte[2 + count * 2];
                    response[0] = 4;
                    response[1] = (byte)(count * 2);
                    for (int i = 0; i < count; i++)
                    {
                        ushort value = _inputRegisters[(ushort)(start + i)];
                        response[2 + 2 * i] = (byte)(value >> 8);
                        response[3 + 2 * i] = (byte)value;
                    }
                    return response;
                }

                if (count < 1 || count > 123 || request.Length != 6 + count * 2 || request[5] != count * 2)
                    return new byte[] { 0x90, IllegalDataValue };
                if (start + count > 0x10000)
                    return new byte[] { 0x90, IllegalDataAddress };
                var values = new ushort[count];
                for (int i = 0; i < count; i++)
                    _holdingRegisters[(ushort)(start + i)] = values[i] = (ushort)(request[6 + 2 * i] << 8 | request[7 + 2 * i]);
                OnWritten(start, values);
                return new byte[] { 16, request[1], request[2], request[3], request[4] };
            }
        }

        /// <summary>The file-transfer steps of 007's Firmwareupdate, in the order it writes them.</summary>
        private void OnWritten(ushort start, ushort[] values)
        {
            if (_file == null) return;
            var bytes = values.SelectMany(v => new[] { (byte)(v >> 8), (byte)v }).ToArray();
            uint number = values.Length >= 2 ? (uint)(values[0] << 16 | values[1]) : values[0];
            if (start == _file.WriteFilename)
                FileName = Encoding.UTF8.GetString(bytes.TakeWhile(b => b != 0).ToArray());
            else if (start == _file.DeleteFile && number == 1)
                _fileContent.Clear();
            else if (start == _file.DeleteFile && number == 2)
                UpdateStarted = true;
            else if (start == _file.WrittenBytes)
                SetWrittenBytes(number);
            else if (start == _file.WriteFileContent)
                _pendingChunk = bytes;
            else if (start == _file.WriteFileSize)
            {
                // The size tells how many bytes of the last content write belong to the file.
                int size = (int)Math.Min(number, (uint)_pendingChunk.Length);
                _fileContent.AddRange(_pendingChunk.Take(size));
                _pendingChunk = new byte[0];
                SetWrittenBytes(_writtenBytes + (uint)size);
            }
        }

        private void SetWrittenBytes(uint value)
        {
            _writtenBytes = value;
            SetInputRegisters(_file.WrittenBytes, (ushort)(value >> 16), (ushort)value);
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_lock)
            {
                foreach (var client in _clients) client.Close();
                _clients.Clear();
            }
        }

        private class FileTransferRegisters
        {
            public ushort DeleteFile, WriteFilename, WriteFileSize, WriteFileContent, WrittenBytes;
        }
    }
}
