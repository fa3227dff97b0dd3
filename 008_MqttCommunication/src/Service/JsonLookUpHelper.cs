/*
 * Caches device descriptions read from the JSON files in the Modbus folder and answers lookups of
 * a device by its ID and of a register by its address. LoadDevices must run first; until it
 * succeeds, SelectDevice returns null and found values get no extra data copied in. The device
 * list holds every file whose Type is "Device", and the first file typed "Values" supplies shared
 * data that LookUpValue copies into live values. The state is static and shared by all callers.
 */
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MqttCommunication.Service
{
    public static class JsonLookUpHelper
    {
        private static List<Root> _availableDevices;
        private static Root _values;

        /// <summary>
        /// Loads only once; after a success, later calls do nothing. Exceptions are swallowed, and
        /// a failure while reading the device list leaves it null so a later call tries again.
        /// </summary>
        public static void LoadDevices()
        {
            try
            {
                if (_availableDevices == null)
                {
                    var files = new List<string>(Directory.GetFiles(ValuesJsonParser.GetModbusPath(), "*.json", SearchOption.TopDirectoryOnly));
                    _availableDevices = LoadTypeFromJsonFiles(files);
                    // Every file is read a second time here; only the first root typed "Values" is
                    // kept, or null if none is.
                    _values = LoadTypeFromJsonFiles(files, "Values").FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens, deserialises and closes each file in turn. It keeps the roots whose Type equals
        /// the given type; a null type matches only an empty Type.
        /// </summary>
        private static List<Root> LoadTypeFromJsonFiles(List<string> files, string type = "Device")
        {
            return new List<Root>(files
                .Select(jsonFile => new { jsonFile, file = File.OpenText(jsonFile) })
                .Select(b => new { b, JsonTextReader = new JsonTextReader(b.file) })
                .Select(b => new { b, serializer = JsonSerializer.CreateDefault() })
                .Select(b => new { b, device = (Root)b.serializer.Deserialize(b.b.JsonTextReader, typeof(Root)) })
                .Select(b => { b.b.b.JsonTextReader.Close(); return b; })
                .Where(b => b.device.Type == (type ?? ""))
                .Select(b => b.device));
        }

        /// <summary>
        /// Searches live values first and copies the shared data into a match; a status value found
        /// instead is returned unchanged. Returns null for a null device or an unknown address.
        /// </summary>
        internal static SELROVIA.Modbus.Types.Value LookUpValue(Root selectedDevice, int key)
        {
            if (selectedDevice != null)
            {
                SELROVIA.Modbus.Types.Value modbusValue = selectedDevice.LiveValues.FirstOrDefault(val => val.Address == key);
                if (modbusValue != null)
                {
                    CopyMissingValues(modbusValue);
                }
                else
                {
                    modbusValue = selectedDevice.StatusValues.FirstOrDefault(val => val.Address == key);
                }
                return modbusValue;
            }

            return null;
        }

        private static void CopyMissingValues(SELROVIA.Modbus.Types.Value value)
        {
            // Matches on ValueID; does nothing when the Values file was not loaded or has no entry
            // for it.
            _values?.Values?.FirstOrDefault(val => val.ValueID == value.ValueID)?.CopyTo(value);
        }

        public static Root SelectDevice(int deviceType)
        {
            return _availableDevices?.FirstOrDefault(dev => dev.DeviceID == deviceType);
        }

    }
}
