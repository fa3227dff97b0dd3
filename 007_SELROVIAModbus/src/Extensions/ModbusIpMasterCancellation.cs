/*
 * Adds cancellation-token overloads to Modbus TCP and serial masters and to the TcpClient connect.
 * Every method follows one order: reject a null target, throw if the token is already cancelled,
 * register a callback for the duration of the call, check the token again, then await the library
 * call with ConfigureAwait(false). For the masters the callback nulls the captured local
 * reference, and for TcpClient it closes the client. A NullReferenceException thrown while
 * cancellation is requested becomes an OperationCanceledException, and other failures propagate
 * unchanged.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;

namespace SELROVIA.Modbus.Extensions
{
    public static class ModbusIpMasterCancellation
    {
        /// <summary>
        /// Reads numberOfPoints input registers from slaveAddress, starting at startAddress. The
        /// token's state decides whether a NullReferenceException is reported as a cancellation.
        /// </summary>
        public static async Task<ushort[]> ReadInputRegistersAsync(this ModbusIpMaster modbusIpMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken cancellationToken)
        {
            if (modbusIpMaster == null)
            {
                throw new ArgumentNullException(nameof(modbusIpMaster));
            }

            // This throws before any registration, so an already cancelled token never reaches the
            // master.
            cancellationToken.ThrowIfCancellationRequested();

            // The using block disposes the registration when the call ends, so cancelling the
            // token afterwards no longer runs the callback.
            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                // The lambda and the method share this captured variable, so clearing it here is
                // seen by any later use of modbusIpMaster in this method.
                modbusIpMaster = null;
            }))
            {
                try
                {
                    // If the token was cancelled before Register, the callback has already run
                    // synchronously and nulled the master. This check throws
                    // OperationCanceledException before that null is dereferenced.
                    cancellationToken.ThrowIfCancellationRequested();
                    return await modbusIpMaster.ReadInputRegistersAsync(slaveAddress, startAddress, numberOfPoints).ConfigureAwait(false);
                }
                catch (NullReferenceException) when (cancellationToken.IsCancellationRequested)
                {
                    // The when filter lets a NullReferenceException without cancellation propagate
                    // unchanged. Here the token is cancelled, so this throws
                    // OperationCanceledException instead.
                    cancellationToken.ThrowIfCancellationRequested();
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes data to consecutive holding registers from startAddress, using the same
        /// cancellation pattern with no result to return.
        /// </summary>
        public static async Task WriteRegistersAsync(this ModbusIpMaster modbusIpMaster, byte slaveAddress, ushort startAddress, ushort[] data, CancellationToken cancellationToken)
        {
            if (modbusIpMaster == null)
            {
                throw new ArgumentNullException(nameof(modbusIpMaster));
            }

            cancellationToken.ThrowIfCancellationRequested();

            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                modbusIpMaster = null;
            }))
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await modbusIpMaster.WriteMultipleRegistersAsync(slaveAddress, startAddress, data).ConfigureAwait(false);
                }
                catch (NullReferenceException) when (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }

    /// <summary>
    /// This applies the same pattern as the TCP versions above to a serial master.
    /// </summary>
    public static class ModbusSerialMasterCancellation
    {
        public static async Task<ushort[]> ReadInputRegistersAsync(this ModbusSerialMaster modbusSerialMaster, byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken cancellationToken)
        {
            if (modbusSerialMaster == null)
            {
                throw new ArgumentNullException(nameof(modbusSerialMaster));
            }

            cancellationToken.ThrowIfCancellationRequested();

            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                modbusSerialMaster = null;
            }))
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return await modbusSerialMaster.ReadInputRegistersAsync(slaveAddress, startAddress, numberOfPoints).ConfigureAwait(false);
                }
                catch (NullReferenceException) when (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return null;
                }
            }
        }

        public static async Task WriteRegistersAsync(this ModbusSerialMaster modbusSerialMaster, byte slaveAddress, ushort startAddress, ushort[] data, CancellationToken cancellationToken)
        {
            if (modbusSerialMaster == null)
            {
                throw new ArgumentNullException(nameof(modbusSerialMaster));
            }

            cancellationToken.ThrowIfCancellationRequested();

            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                modbusSerialMaster = null;
            }))
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await modbusSerialMaster.WriteMultipleRegistersAsync(slaveAddress, startAddress, data).ConfigureAwait(false);
                }
                catch (NullReferenceException) when (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }

    public static class TcpClientCancellation
    {
        public static async Task ConnectAsync(this TcpClient tcpClient, string host, int port, CancellationToken cancellationToken)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException(nameof(tcpClient));
            }

            cancellationToken.ThrowIfCancellationRequested();

            using (var cancellationTokenRegistration = cancellationToken.Register(() =>
            {
                // Closing releases the client on cancellation, so a cancelled client cannot be
                // used for another connect.
                tcpClient.Close();
            }))
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await tcpClient.ConnectAsync(host, port).ConfigureAwait(false);
                }
                catch (NullReferenceException) when (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }
}
