/*
 * Reads input registers and writes multiple registers on a Modbus RTU device over a serial port,
 * reusing one open port and master across calls. Before each call the port is dropped if the
 * configured COM port name no longer matches the open one or no master exists; the port and master
 * are then created lazily. Read failures are logged to a temp-directory file by a background task.
 * Cancellation and null-reference failures close the port, an InvalidOperationException restarts
 * the application, and timeouts and I/O errors keep the port for the next call. Any write failure
 * closes the port.
 */
using Modbus.Device;
using SELROVIA.Modbus.Extensions;
using SELROVIA.Modbus.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SELROVIA.Modbus.Communication
{
    public class SerialModbusMaster : SELROVIAModbusMaster
    {
        /// <summary>
        /// Size limit checked before each log write; once the file is larger, the next write starts
        /// a fresh file.
        /// </summary>
        private const int MaxFileSize = 20971520; // 20Mb
        private const string FileName = "VelvaNix_serial.log";
        private static readonly string _tempPath = Path.GetTempPath();
        /// <summary>
        /// Start time of the current read, used in log lines so the request time can be compared
        /// with the time the entry was written.
        /// </summary>
        private DateTime _request;
        private SerialPort _serialPort = null;
        private ModbusSerialMaster _master = null;

        public SerialModbusMaster(ModbusConnectionModel connectionModel) : base(connectionModel)
        {
        }

        protected override async Task<ushort[]> ReadInputRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token)
        {
            // With no port open, PortName is null, so this only differs meaningfully when a port
            // exists; e.g. open "COM3" but configured "COM4" closes COM3 so COM4 is opened below.
            if (_connectionModel.ComPort != _serialPort?.PortName)
            {
                ClosePort();
            }

            // Covers a port left open without a master, for example when master creation was
            // cancelled after the port opened; closing it forces both to be rebuilt together.
            if (_master == null)
            {
                ClosePort();
            }

            try
            {
                // Stamped before opening the port, so logged times include any time spent opening.
                _request = DateTime.Now;
                if (_serialPort == null)
                {
                    _serialPort = OpenPort(_connectionModel);
                    _master = await CreateModbusSerialMasterAsync(_serialPort, token);
                }

                // The casts are unchecked narrowing conversions, so a SlaveID of 257 is sent as 1.
                return await _master.ReadInputRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, (ushort)dataUnit.Length, token);
            }
            catch (OperationCanceledException ex)
            {
                // Closing here makes the next call reopen the port rather than reuse one with an
                // interrupted exchange.
                ClosePort();
                throw ex;
            }
            catch (InvalidOperationException ex)
            {
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                WriteToLog("#1 ReadInputRegistersAsync: unexpected disconnection from device, application will restart");
                MessageBox.Show("Unexpected disconnection from device, application will restart", $"Modus Error {DateTime.Now}", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Starts a new instance of the entry assembly with a restart argument, shuts this
                // one down, and then still rethrows to the caller.
                Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                Application.Current.Shutdown();
                throw ex;
            }
            catch (TimeoutException ex)
            {
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                // Timeouts leave the port open, so the next call reuses it.
                throw ex;
            }
            catch (NullReferenceException ex)
            {
                ClosePort();
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                throw ex;
            }
            catch (IOException ex)
            {
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                throw ex;
            }
            catch (Exception ex)
            {
                WriteToLog($"Address: {dataUnit?.StartAddress}, Length: {dataUnit?.Length}\n{_request:dd.MM.yyyy HH:mm:ss,fff}: Exception: {ex}");
                throw ex;
            }
        }

        protected override async Task WriteRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token)
        {
            if (_connectionModel.ComPort != _serialPort?.PortName)
            {
                ClosePort();
            }

            if (_master == null)
            {
                ClosePort();
            }

            try
            {
                // The port and master are only created here, so after ClosePort the next call
                // rebuilds both.
                if (_serialPort == null)
                {
                    _serialPort = OpenPort(_connectionModel);
                    _master = await CreateModbusSerialMasterAsync(_serialPort, token);
                }

                await _master.WriteRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, dataUnit.Data.ToArray(), token);
            }
            catch (Exception ex)
            {
                // Unlike reads, every write failure closes the port, so the next call reopens it.
                ClosePort();
                throw ex;
            }
        }

        /// <summary>
        /// Applies the model's line settings before Open; Open throws if the port is missing or in
        /// use, and that exception reaches the caller's catch blocks.
        /// </summary>
        private static SerialPort OpenPort(ModbusConnectionModel connectionModel)
        {
            var port = new SerialPort(connectionModel.ComPort)
            {
                BaudRate = connectionModel.BaudRate,
                DataBits = connectionModel.DataBits,
                Parity = connectionModel.Parity,
                StopBits = connectionModel.StopBits,
                Handshake = connectionModel.Handshake
            };
            port.Open();

            return port;
        }

        private void ClosePort()
        {
            if (_serialPort != null)
            {
                _serialPort.Dispose();
                // Nulling the field is what makes the next call open a new port.
                _serialPort = null;
            }
        }

        /// <summary>
        /// Builds the RTU master on the thread pool. Each request waits up to 300 ms for a read or
        /// write, with one retry after 100 ms, and slave-busy replies count against that retry. The
        /// token only stops the task if it is cancelled before the task starts.
        /// </summary>
        private static Task<ModbusSerialMaster> CreateModbusSerialMasterAsync(SerialPort port, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var result = ModbusSerialMaster.CreateRtu(port);
                result.Transport.ReadTimeout = 300;
                result.Transport.WriteTimeout = 300;
                result.Transport.Retries = 1;
                result.Transport.WaitToRetryMilliseconds = 100;
                result.Transport.SlaveBusyUsesRetryCount = true;

                return result;
            }, token);
        }

        private static void WriteToLog(string message)
        {
            // Runs as fire-and-forget, so the caller continues before the line is on disk. The
            // lock keeps concurrent writes from interleaving. A file over MaxFileSize is
            // overwritten by CreateText; otherwise the line is appended.
            Task.Run(() =>
            {
                lock (_locker)
                {
                    var file = new FileInfo(Path.Combine(_tempPath, FileName));
                    using (var writer = file.Exists && file.Length > MaxFileSize ? file.CreateText() : file.AppendText())
                    {
                        writer.WriteLine($"{DateTime.Now:dd.MM.yyyy HH:mm:ss,fff}: {message}");
                    }
                }
            });
        }

        /// <summary>
        /// Calls to this method are compiled only in DEBUG builds. It formats each value as four
        /// hex digits, so 255 becomes 00FF.
        /// </summary>
        [Conditional("DEBUG")]
        private static void WriteToDebug(string info, ushort[] data)
        {
            {
                var text = string.Join(" ", data.Select(s => string.Format("{0:X4}", s)));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs first, then the master is released, and the port is disposed last.
            base.Dispose(disposing);

            if (_master != null)
            {
                _master?.Dispose();
                _master = null;
            }

            ClosePort();
        }
    }
}
