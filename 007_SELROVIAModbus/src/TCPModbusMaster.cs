/*
 * Reads Modbus input registers over TCP. Every request opens a fresh TcpClient, connects to the
 * configured IP address and port, and wraps the client in a ModbusIpMaster with a 500 ms read
 * timeout.
 */
using Modbus.Device;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SELROVIA.Modbus
{
    public class TCPModbusMaster : SELROVIAModbusMaster
    {
        public TCPModbusMaster(ModbusConnectionModel connectionModel) : base(connectionModel)
        { }

        protected override async Task<ushort[]> ReadInputRegistersAsync(ModbusDataUnit dataUnit)
        {
            // The client and the master are both disposed when the read returns or throws, so no
            // connection persists between calls.
            using (var client = new TcpClient())
            {
                try
                {
                    // Port.Value throws InvalidOperationException when the nullable Port is unset.
                    await client.ConnectAsync(ConnectionModel.IPAddress, ConnectionModel.Port.Value);
                    using (ModbusIpMaster master = ModbusIpMaster.CreateIp(client))
                    {
                        master.Transport.ReadTimeout = 500;
                        return await master.ReadInputRegistersAsync((byte)dataUnit.SlaveID, (ushort)dataUnit.StartAddress, (ushort)dataUnit.Lenght);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
