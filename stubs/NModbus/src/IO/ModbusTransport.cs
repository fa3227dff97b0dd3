// Stand-in for NModbus4's Modbus.IO.ModbusTransport, written from the callers in 007_SELROVIAModbus:
// the Transport settings they set (ReadTimeout, WriteTimeout, Retries, WaitToRetryMilliseconds,
// SlaveBusyUsesRetryCount) and the send / receive / retry cycle behind them.
using System;
using System.IO;
using System.Threading;

namespace Modbus.IO
{
    public abstract class ModbusTransport : IDisposable
    {
        private const byte SlaveDeviceBusy = 6;

        /// <summary>Milliseconds to wait for an answer; passed to the stream or serial port.</summary>
        public abstract int ReadTimeout { get; set; }

        public abstract int WriteTimeout { get; set; }

        /// <summary>Tries after the first one, on a time-out, an I/O fault or a bad frame.</summary>
        public int Retries { get; set; } = 3;

        public int WaitToRetryMilliseconds { get; set; } = 250;

        /// <summary>When false a busy slave (exception code 6) is asked again without limit.</summary>
        public bool SlaveBusyUsesRetryCount { get; set; }

        /// <summary>Sends a request PDU (function code and data) and returns the response PDU.</summary>
        internal byte[] UnicastMessage(byte slaveAddress, byte[] requestPdu)
        {
            int attempt = 1;
            while (true)
            {
                try
                {
                    var response = Exchange(slaveAddress, requestPdu);
                    if (response[0] == (requestPdu[0] | 0x80))
                        throw new SlaveException(slaveAddress, requestPdu[0], response.Length > 1 ? response[1] : (byte)0);
                    if (response[0] != requestPdu[0])
                        throw new IOException($"Response with function {response[0]} to a request with function {requestPdu[0]}.");
                    return response;
                }
                catch (SlaveException e) when (e.SlaveExceptionCode == SlaveDeviceBusy)
                {
                    if (SlaveBusyUsesRetryCount && attempt++ > Retries)
                        throw;
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                    if (attempt++ > Retries)
                        throw;
                }
                Thread.Sleep(WaitToRetryMilliseconds);
            }
        }

        /// <summary>Writes one request frame and reads its response frame; returns the response PDU.</summary>
        internal abstract byte[] Exchange(byte slaveAddress, byte[] requestPdu);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);

        /// <summary>Reads exactly count bytes; a closed stream ends in an IOException.</summary>
        protected static byte[] ReadExactly(Func<byte[], int, int, int> read, int count)
        {
            var buffer = new byte[count];
            for (int offset = 0; offset < count;)
            {
                int n = read(buffer, offset, count - offset);
                if (n <= 0)
                    throw new IOException("The connection was closed before the response was complete.");
                offset += n;
            }
            return buffer;
        }
    }
}
