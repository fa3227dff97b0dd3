using Newtonsoft.Json;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SELROVIA.Modbus.Models
{
    /// <summary>
    /// The device types described in the Modbus path (ValuesJsonParser.GetModbusPath): each file
    /// of Type "Device", its live and status values completed from Values.json.
    /// </summary>
    public class ModbusDeviceDescription
    {
        private readonly List<Root> _devices = new List<Root>();

        /// <summary>
        /// When the descriptions cannot be read the list stays empty; showErrors tells the user why.
        /// </summary>
        public ModbusDeviceDescription(bool showErrors = true)
        {
            try
            {
                var values = new ValuesJsonParser();
                foreach (var file in Directory.GetFiles(ValuesJsonParser.GetModbusPath(), "*.json"))
                {
                    Root device;
                    using (var reader = new JsonTextReader(File.OpenText(file)))
                        device = JsonSerializer.CreateDefault().Deserialize<Root>(reader);
                    if (device?.Type != "Device")
                        continue;
                    foreach (var value in (device.LiveValues ?? new List<Value>()).Concat(device.StatusValues ?? new List<Value>()))
                        values.GetValueForID(value.ValueID)?.CopyTo(value);
                    _devices.Add(device);
                }
            }
            catch (Exception ex)
            {
                if (showErrors)
                    ShowError(ex);
            }
        }

        // Apart from the constructor, so that reading the descriptions needs no WPF.
        private static void ShowError(Exception ex)
            => MessageBox.Show(ex.Message, "Modbus device descriptions", MessageBoxButton.OK, MessageBoxImage.Warning);

        public IEnumerable<string> GetDeviceNames() => _devices.Select(device => device.Name);

        /// <summary>
        /// Null when no device type has that name.
        /// </summary>
        public Root GetSelectedDevice(string name) => _devices.FirstOrDefault(device => device.Name == name);

        public int? GetPortFromName(string name) => GetSelectedDevice(name)?.Port;
    }
}
