using DatabaseClasses;
using Newtonsoft.Json.Linq;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models.Values;
using SELROVIA.Modbus.Models.Values.Commands;
using SELROVIA.Modbus.Types;
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus.Helper
{
    /// <summary>
    /// Builds the Modbus values of a device from its description (a device file, or the JSON
    /// stored with a saved measurement).
    /// </summary>
    public class DeviceJsonParser
    {
        private readonly IBlobRepository _repo;

        public DeviceJsonParser(Root device, IBlobRepository repo)
        {
            Device = device;
            _repo = repo;
        }

        /// <summary>
        /// Newtonsoft maps the JObject onto Root; JSON fields with no matching property are
        /// dropped.
        /// </summary>
        public DeviceJsonParser(JObject device, IBlobRepository repo) : this(device.ToObject<Root>(), repo) { }

        public Root Device { get; }

        public string Name => Device.Name;

        public int DeviceID => Device.DeviceID;

        /// <summary>
        /// busNames: the value names start with the device name, to tell the devices of a bus apart.
        /// </summary>
        public List<IModbusValue> GetLiveValues(bool busNames) => MakeValues(Device.LiveValues, busNames);

        public List<IModbusValue> GetStatusValues(bool busNames) => MakeValues(Device.StatusValues, busNames);

        /// <summary>
        /// The file-transfer registers of the firmware update.
        /// </summary>
        public List<IModbusValue> GetUpdateValues() => MakeValues(Device.UpdateValues, false);

        private List<IModbusValue> MakeValues(List<Value> values, bool busNames)
            => (values ?? new List<Value>()).Select(value => MakeValue(value, busNames)).ToList();

        private IModbusValue MakeValue(Value value, bool busNames)
        {
            // Address, Length and Digits default to 0 when absent. With busNames, device "Boiler"
            // and value "Flow" give the name "Boiler: Flow".
            var property = new ModbusValueProperty
            {
                Address = value.Address ?? 0,
                Length = value.Length ?? 0,
                Name = busNames ? $"{Name}: {value.Name}" : value.Name,
                Unit = value.Unit,
                Digits = value.Digits ?? 0,
                ConvertHelper = value.ConvertHelper
            };
            // The match is exact and case-sensitive. A null, misspelt or unknown type becomes a
            // FloatModbusValue. The command types get no repository, and only the hex type
            // receives Status.
            switch (value.Type)
            {
                case "Int16ModbusValue": return new Int16ModbusValue(property, _repo);
                case "Int32ModbusValue": return new Int32ModbusValue(property, _repo);
                case "UInt32ModbusValue": return new UInt32ModbusValue(property, _repo);
                case "HexModbusValue": return new Hex32ModbusValue(property, value.Status, _repo);
                case "DeleteFile": return new DeleteFileCommand(property);
                case "WriteFilename": return new WriteFilenameCommand(property);
                case "WriteFileSize": return new WriteFileSizeCommand(property);
                case "WriteFileContent": return new WriteFileContentCommand(property);
                case "WrittenBytes": return new WrittenBytesCommand(property);
                case "GetErrors": return new GetErrorsCommand(property);
                default: return new FloatModbusValue(property, _repo);
            }
        }
    }
}
