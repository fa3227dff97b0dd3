/*
 * Loads Values.json once, in the constructor, from a fixed DeviceDescriptions folder. It answers
 * version and value lookups from that deserialized Root.
 */
using SELROVIA.Modbus.Extensions;
using SELROVIA.Modbus.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELROVIA.Modbus.Helper
{
    public class ValuesJsonParser
    {
        private const string _jsonValues = "Values.json";
        private readonly Root _values;
        public ValuesJsonParser()
        {
            string filePath = Path.Combine(GetModbusPath(), _jsonValues);
            using (StreamReader file = File.OpenText(filePath))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                JsonSerializer serializer = JsonSerializer.CreateDefault();
                // A missing or unreadable file throws from the constructor, so no instance exists
                // without its data having been read.
                _values = (Root)serializer.Deserialize(reader, typeof(Root));
            }
        }

        public string Version => _values.Version;

        public List<Types.Value> GetValues() => _values.Values;

        /// <summary>
        /// A linear search of the list that returns the first match, or the default value when no
        /// ValueID matches.
        /// </summary>
        public Types.Value GetValueForID(int valueID) => GetValues().FirstOrDefault(value => value.ValueID == valueID);

        public static string GetModbusPath()
        {
            // CommonDocuments is the Documents folder shared by all users, not the current user's
            // own.
            string userDocuments = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            return Path.Combine(userDocuments, "SELROVIA", "VelvaNix", "DeviceDescriptions");
        }
    }
}
