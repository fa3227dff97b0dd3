/*
 * Tests the Modbus TCP path against a logger that listens on loopback on a port the system
 * assigns. The static constructor runs once before the first test: it copies the device
 * descriptions beside the test assembly into the folder ValuesJsonParser reads, and it fills the
 * SettingsModel singleton if it is still empty. Each test gets a new class instance and so a fresh
 * logger. A test fills the logger's input registers, builds a LiveModbusDevice through Connection
 * and NewDevice, and awaits the Connect callbacks through a TaskCompletionSource bounded by Wait.
 * Dispose closes the logger, and the last test checks ModbusAddressHelper without any connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using ClientModels.Models;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using Modbus;
using SELROVIA.Modbus.Communication;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models;
using SELROVIA.Modbus.Models.Values;
using SELROVIA.Modbus.Types;
using Xunit;
using LoggerStandIn = ModbusDevice.ModbusTcpDeviceStandIn;

namespace VelvaNix.Tests.Modbus
{
    /// <summary>
    /// 007's Modbus TCP path against the logger stand-in, with the device description shipped in
    /// 007_SELROVIAModbus/DeviceDescriptions (ModbusLogger.json: float at 0, Int16 at 2, Int32 at 3,
    /// UInt32 at 5, hex at 7).
    /// </summary>
    [Collection("Device descriptions")] // shares the description folder with tests/App/Data
    public class ModbusLoggerTests : IDisposable
    {
        /// <summary>
        /// This is the upper bound for every awaited callback; past it, WaitAsync throws
        /// TimeoutException, so a hung exchange fails the test instead of blocking it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Port 0 lets the system pick a free port, and Connection reads the chosen one back from
        /// _logger.Port.
        /// </summary>
        private readonly LoggerStandIn _logger = new LoggerStandIn(IPAddress.Loopback, 0);

        static ModbusLoggerTests()
        {
            // What the program does at its start: the shipped descriptions go where the code reads
            // them (on Linux CommonDocuments is empty, so under the working directory).
            Directory.CreateDirectory(ValuesJsonParser.GetModbusPath());
            // Overwrite is on, so files left by an earlier run are replaced.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "DeviceDescriptions")))
                File.Copy(file, Path.Combine(ValuesJsonParser.GetModbusPath(), Path.GetFileName(file)), true);

            // Every value update reads the averaging setting through SettingsModel.GetInstance(repo);
            // the program's repository (010's SQLRepository) is not built yet, so the settings start
            // as a fresh SettingsModel, the program's defaults.
            var instance = typeof(SettingsModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            // The field is private and static, hence reflection, and it is set only while null, so
            // a SettingsModel already in place in the process is kept.
            if (instance.GetValue(null) == null)
                instance.SetValue(null, new SettingsModel());
        }

        public void Dispose() => _logger.Dispose();

        /// <summary>
        /// Each call builds a new model, and MasterCreatorGivesOneTcpMasterPerEndpoint relies on
        /// this to compare two distinct models with the same endpoint.
        /// </summary>
        private ModbusConnectionModel Connection() => new ModbusConnectionModel
        {
            Name = "Modbus logger",
            ConnectionType = EModbusConnection.TCP,
            IPAddress = "127.0.0.1",
            Port = _logger.Port,
            SlaveID = 1
        };

        /// <summary>
        /// Splits a 32-bit value into two registers, high word first; for example, 0x12345678
        /// becomes { 0x1234, 0x5678 }.
        /// </summary>
        private static ushort[] Words(uint value) => new[] { (ushort)(value >> 16), (ushort)value };

        private async Task<LiveModbusDevice> NewDevice()
        {
            // The LiveValues wait polls every 10 ms up to 1000 times, about 10 s in all, and
            // returns the device even if the values are still null, so the caller's assertions
            // report that case.
            var device = new LiveModbusDevice(Connection(), ModbusMasterCreator.Instance, null);
            // The values are built from the description in the background.
            for (var waited = 0; device.LiveValues == null && waited < 1000; waited++)
                await Task.Delay(10);
            return device;
        }

        [Fact]
        public void MasterCreatorGivesOneTcpMasterPerEndpoint()
        {
            var connection = Connection();
            var master = ModbusMasterCreator.Instance.GetModbusMasterFor(connection);

            Assert.IsType<TCPModbusMaster>(master);
            // A second, separate model for the same host and port yields the same master instance,
            // while a changed port yields another.
            Assert.Same(master, ModbusMasterCreator.Instance.GetModbusMasterFor(Connection()));
            connection.Port++;
            Assert.NotSame(master, ModbusMasterCreator.Instance.GetModbusMasterFor(connection));
        }

        [Fact]
        public async Task LiveDeviceConnectsAndConvertsEachValueType()
        {
            // The nine registers hold 0–1 as the float bits of 1013.25, 2 as Int16 -123, 3–4 as
            // Int32 -100000, 5–6 as UInt32 3000000000, and 7–8 as 0x12345678; the unchecked casts
            // keep the two's-complement bits of the negative values.
            _logger.SetInputRegisters(0, Words(BitConverter.ToUInt32(BitConverter.GetBytes(1013.25f), 0))
                .Concat(new[] { unchecked((ushort)-123) })
                .Concat(Words(unchecked((uint)-100000)))
                .Concat(Words(3000000000))
                .Concat(Words(0x12345678)).ToArray());
            using var device = await NewDevice();
            var connected = new TaskCompletionSource<IMRUDeviceModel>();

            // TrySet… keeps only the first outcome if both callbacks fire.
            await device.Connect(d => connected.TrySetResult(d), e => connected.TrySetException(e));

            Assert.Same(device, await connected.Task.WaitAsync(Wait));
            Assert.Equal(DeviceState.Connected, device.DeviceState);
            var values = device.LiveValues.ToDictionary(value => value.StartAddress);
            var pressure = (FloatModbusValue)values[0];
            Assert.Equal("Pressure", pressure.Name);
            Assert.Equal(1013.25f, pressure.Value);
            // The raw -123 is shown with one decimal digit, giving -12.3, and is compared to six
            // places.
            Assert.Equal(-12.3, values[2].ValueList.Last().Value, 6); // Int16 with 1 digit
            Assert.Equal(-100000, ((Int32ModbusValue)values[3]).Value);
            Assert.Equal(3000000000u, ((UInt32ModbusValue)values[5]).Value);
            Assert.Equal("12345678", values[7].FormatedValue);
        }

        [Fact]
        public async Task ReadOfTheWrittenBytesCounterHandsItsRegisterBytesToTheCaller()
        {
            // Registers 0–8 are zeroed so the reads made while connecting succeed.
            _logger.SetInputRegisters(0, new ushort[9]);
            _logger.SetInputRegisters(152, 0x0001, 0x2345); // written-bytes counter of the update
            using var device = await NewDevice();
            var connected = new TaskCompletionSource<IMRUDeviceModel>();
            await device.Connect(d => connected.TrySetResult(d), e => connected.TrySetException(e));
            await connected.Task.WaitAsync(Wait);
            var received = new TaskCompletionSource<byte[]>();

            // As Firmwareupdate reads the counter back: no payload.
            device.SetModbusValues(152, response => { received.TrySetResult(response?.ToArray()); return Task.CompletedTask; },
                e => received.TrySetException(e), null);

            // BitConverter turns each register into bytes in host byte order, so on a
            // little-endian host the expected bytes are 01 00 45 23.
            Assert.Equal(new ushort[] { 0x0001, 0x2345 }.SelectMany(BitConverter.GetBytes), await received.Task.WaitAsync(Wait));
        }

        [Fact]
        public async Task ReadOfAnAddressTheLoggerLacksEndsInTheErrorPath()
        {
            // Only registers 0–6 exist, so the connect read of 7–8 gets a Modbus exception answer.
            _logger.SetInputRegisters(0, new ushort[7]); // the hex value at 7-8 is missing
            using var device = await NewDevice();
            var result = new TaskCompletionSource<Exception>();

            // Both callbacks complete the same task, so the test gets the exception as a value
            // instead of a faulted task.
            await device.Connect(d => result.TrySetResult(null), e => result.TrySetResult(e));

            var error = Assert.IsType<SlaveException>(await result.Task.WaitAsync(Wait));
            Assert.Equal(2, error.SlaveExceptionCode); // illegal data address
            Assert.Equal(DeviceState.Disconnected, device.DeviceState);
            Assert.False(device.IsConnected);
        }

        [Fact]
        public async Task AddressHelperOrdersValuesIntoBlocksWithinTheRegisterLimit()
        {
            IModbusValue Float(int address) => new FloatModbusValue(new ModbusValueProperty { Address = address }, null);
            var values = new[] { Float(40), Float(0), Float(10), new Int16ModbusValue(new ModbusValueProperty { Address = 2 }, null) };

            // Trace with a limit of 8: float 0–1, Int16 2, float 10–11 and float 40–41 are sorted
            // by address; 0–2 is contiguous, giving (0, 3), and each later value starts a new
            // block because spanning the gap would exceed 8 registers.
            var reads = new ModbusAddressHelper(values, 1, 8, false);
            await reads.MakeDataUnits();
            Assert.Equal(new[] { (0, 3), (10, 2), (40, 2) }, reads.DataUnits.Select(unit => (unit.StartAddress, unit.Length)));
            // NextUnit hands the blocks out in address order; after the third, IsFinished is true.
            Assert.Equal(0, reads.NextUnit.StartAddress);
            Assert.Equal(10, reads.NextUnit.StartAddress);
            Assert.Equal(40, reads.NextUnit.StartAddress);
            Assert.True(reads.IsFinished);

            var oneRead = new ModbusAddressHelper(values, 1, 125, false);
            await oneRead.MakeDataUnits();
            // A limit of 125 takes every value, gaps included, in one block from 0 to 41, which is
            // 42 registers long.
            Assert.Equal((0, 42), oneRead.DataUnits.Select(unit => (unit.StartAddress, unit.Length)).Single());

            var writes = new ModbusAddressHelper(new[] { Float(200) }, 1, 123, false);
            await writes.MakeOutputDataUnits(new ushort[250]);
            // The 250 words written from 200 are split into blocks of at most 123: 200 + 123 =
            // 323, 323 + 123 = 446, and 446 + 4 = 450, the end of the range.
            Assert.Equal(new[] { (200, 123), (323, 123), (446, 4) }, writes.DataUnits.Select(unit => (unit.StartAddress, unit.Length)));
        }
    }
}
