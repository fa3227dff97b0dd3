/*
 * Reads Modbus input registers over a serial line in RTU mode. It keeps one SerialPort and its
 * ModbusSerialMaster open between calls and rebuilds both when the configured port name changes.
 * Each failure is logged to a file in the temp folder, and consecutive empty results are counted.
 * An InvalidOperationException restarts the whole application instead of being rethrown.
 */
using Modbus.Device;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows;

namespace SELROVIA.Modbus
{
    public class SerialModbusMaster : SELROVIAModbusMaster
    {
        /// <summary>
        /// Resolved once per process; WriteToLog appends the file name directly, relying on
        /// GetTempPath returning a path with a trailing separator.
        /// </summary>
        public static readonly string TempPath = Path.GetTempPath();

        /// <summary>
        /// Counts consecutive reads that ended without data; the finally block zeroes it on success
        /// or once it passes MaxTries.
        /// </summary>
        private int _errorCounter = 0;
        private const int MaxTries = 3;
        private SerialPort _serialPort = null;
        private ModbusSerialMaster _master = null;

        public SerialModbusMaster(ModbusConnectionModel connectionModel) : base(connectionModel)
        { }

        protected override async Task<ushort[]> ReadInputRegistersAsync(ModbusDataUnit dataUnit)
        {
            // Stays null unless the read completes, which is how the finally block tells failure
            // from success.
            ushort[] answer = null;

            try
            {
                // A changed port name, no port yet, or no master for it, disposes the old port so
                // the block below builds a new one from the current settings.
                if (ConnectionModel.ComPort != _serialPort?.PortName || _master == null)
                {
                    _serialPort?.Dispose();
                    _serialPort = null;
                }

                // Connection settings are read only here, so a changed baud rate or parity keeps
                // the old port while the port name matches and a master exists.
                if (_serialPort == null)
                {
                    _serialPort = new SerialPort(ConnectionModel.ComPort)
                    {
                        BaudRate = ConnectionModel.BaudRate,
                        DataBits = ConnectionModel.DataBits,
                        Parity = ConnectionModel.Parity,
                        StopBits = ConnectionModel.StopBits,
                        Handshake = ConnectionModel.Handshake,
                        ReadTimeout = 500,
                        WriteTimeout = 500
                    };

                    // If Open throws, _master stays null, so the next call disposes this port and
                    // builds a fresh one.
                    _serialPort.Open();
                    _master = ModbusSerialMaster.CreateRtu(_serialPort);
                }

                // The casts truncate in the default unchecked context, so a SlaveID of 257 is sent
                // as 1. ConfigureAwait(true) keeps the continuation, including the catch that uses
                // MessageBox and Application.Current, on the captured context.
                answer = await _master.ReadInputRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, (ushort)dataUnit.Lenght).ConfigureAwait(true);
                WriteToDebug("SerialModbus", answer);
            }
            catch (InvalidOperationException modEx)
            {
                WriteToLog("#1 ReadInputRegistersAsync: " + modEx.ToString());

                // bei Meldung "Eine Vorgang mit I/O kann abgebrochen werden, da der Faden beendet wird oder die Anwendung verlassen wird."
                // keine Möglichkeit mehr, die errichteten port zu behandlen ausser über einen Restart des Programms
                WriteToLog("#1 ReadInputRegistersAsync: unexpected disconnection from device, application will restart");
                MessageBox.Show("Unexpected disconnection from device, application will restart"
                    , "Modus Error " + DateTime.Now.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                // Launches the WPF resource assembly again with the _internal_restart_ argument
                // before shutting this instance down; the method then still runs finally and
                // returns null.
                Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                Application.Current.Shutdown();
            }
            catch (TimeoutException e)
            {
                WriteToLog("#2 ReadInputRegistersAsync: " + e.ToString());
                throw e;
            }
            catch (NullReferenceException e)
            {
                WriteToLog("#3 ReadInputRegistersAsync: " + e.ToString());
                throw e;
            }
            catch (IOException ex)
            {
                WriteToLog("#4 ReadInputRegistersAsync: " + ex.ToString());
                throw ex;
            }
            catch (Exception ex)
            {
                WriteToLog("#5 ReadInputRegistersAsync: " + ex.ToString());
                throw ex;
            }
            finally
            {
                // Example: with MaxTries at 3, four empty reads in a row log #6 on the fourth and
                // reset the count to 0.
                if (answer == null)
                {
                    _errorCounter++;
                    if (_errorCounter > MaxTries)
                    {
                        WriteToLog(string.Format("#6 ReadInputRegistersAsync: no data. Check instrument and cabling {0}", _errorCounter));
                        _errorCounter = 0;
                    }
                }
                else
                {
                    if (_errorCounter > 0)
                        _errorCounter = 0;
                }
            }

            return answer;
        }

        private void WriteToLog(string message)
        {
            // Each call opens the file, appends one line with an invariant-culture, day-first
            // timestamp followed by a colon and the message, then closes it.
            using (StreamWriter w = File.AppendText(TempPath + @"velvanix.log"))
            {
                w.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture) + ":" + message);
            }
        }

        private static void WriteToDebug(string info, ushort[] data)
        {
            foreach (var d in data)
                info += string.Format(CultureInfo.InvariantCulture, "{0:X4} ", d);
        }

        /// <summary>
        /// Base cleanup runs first, then the master before its port. Nulling both fields makes a
        /// repeated Dispose a no-op here and lets a later read rebuild the connection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (_master != null)
            {
                _master?.Dispose();
                _master = null;
            }

            if (_serialPort != null)
            {
                _serialPort.Dispose();
                _serialPort = null;
            }
        }
    }
}
