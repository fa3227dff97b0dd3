/*
 * Performs the same register reads and writes as the serial master, but over Modbus TCP. Every
 * call connects a new TcpClient, wraps it in a freshly configured IP master, and disposes that
 * master when the call ends, so no connection outlives a request. Any failure is logged to its own
 * temp-directory file by a background task and then rethrown.
 */
using Modbus.Device;
using SELROVIA.Modbus.Extensions;
using SELROVIA.Modbus.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SELROVIA.Modbus.Communication
{
    public class TCPModbusMaster : SELROVIAModbusMaster
    {
        private const int MaxFileSize = 20971520; // 20Mb
        private const string FileName = "VelvaNix_tcp.log";
        private static readonly string _tempPath = Path.GetTempPath();
        private DateTime _request;

        public TCPModbusMaster(ModbusConnectionModel connectionModel) : base(connectionModel)
        {
        }

        private async Task<ModbusIpMaster> GetIpModbusMaster(CancellationToken token)
        {
            var client = new TcpClient();
            // Port is nullable; .Value throws InvalidOperationException when the model has no
            // port, and the caller logs that like any other failure.
            await client.ConnectAsync(_connectionModel.IPAddress, _connectionModel.Port.Value, token);

            return await CreateModbusIpMasterAsync(client, token);
        }

        private static Task<ModbusIpMaster> CreateModbusIpMasterAsync(TcpClient client, CancellationToken token)
        {
            // Uses the same 300 ms timeouts, single retry and 100 ms retry wait as the serial
            // master.
            return Task.Run(() =>
            {
                var result = ModbusIpMaster.CreateIp(client);
                result.Transport.ReadTimeout = 300;
                result.Transport.WriteTimeout = 300;
                result.Transport.Retries = 1;
                result.Transport.WaitToRetryMilliseconds = 100;
                result.Transport.SlaveBusyUsesRetryCount = true;

                return result;
            }, token);
        }

        protected override async Task<ushort[]> ReadInputRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token)
        {
            try
            {
                _request = DateTime.Now;
                // The using block disposes the per-call master even when the read throws.
                using (var master = await GetIpModbusMaster(token))
                {
                    return await master.ReadInputRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, (ushort)dataUnit.Length, token);
                }
            }
            catch (Exception ex)
            {
                // Catches every exception type, including cancellation, so each failed request
                // leaves a log line before it is rethrown.
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                throw ex;
            }
        }

        protected override async Task WriteRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token)
        {
            try
            {
                using (var master = await GetIpModbusMaster(token))
                {
                    await master.WriteRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, dataUnit.Data.ToArray(), token);
                }
            }
            catch (Exception ex)
            {
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                throw ex;
            }
        }

        private static void WriteToLog(string message)
        {
            Task.Run(() =>
            {
                lock (_locker)
                {
                    var file = new FileInfo(Path.Combine(_tempPath, FileName));
                    // Same size rule as the serial log: a file over MaxFileSize is overwritten,
                    // otherwise the line is appended.
                    using (var writer = file.Exists && file.Length > MaxFileSize ? file.CreateText() : file.AppendText())
                    {
                        writer.WriteLine($"{DateTime.Now:dd.MM.yyyy HH:mm:ss,fff}: {message}");
                    }
                }
            });
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds; each value is formatted as four hex digits.
        /// </summary>
        [Conditional("DEBUG")]
        private static void WriteToDebug(string info, ushort[] data)
        {
            {
                var text = string.Join(" ", data.Select(s => string.Format("{0:X4}", s)));
            }
        }
    }
}
