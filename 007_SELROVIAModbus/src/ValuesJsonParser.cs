/*
 * Loads Values.json once, in the constructor, from the DeviceDescriptions folder under the common
 * documents directory. It then answers queries on that parsed object: the Version field as text,
 * the Values array, and the entry whose ValueID matches.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Resources;
using System.IO;

namespace SELROVIA.Modbus
{
    public class ValuesJsonParser
    {
        private const string _jsonValues = "Values.json";

        public ValuesJsonParser()
        {
            // A missing file makes the constructor throw, so no instance exists without loaded
            // data.
            var path = Path.Combine(GetModbusPath(), _jsonValues);
            using (StreamReader file = File.OpenText(path))
            {
                JData = (JObject)JToken.ReadFrom(new Newtonsoft.Json.JsonTextReader(file));
            }
        }

        private JObject JData { get; set; }

        public string Version
        { get => string.Format("{0}", JData["Version"]); }

        public List<JToken> GetValues() => JData["Values"].ToList();

        /// <summary>
        /// Returns null when no entry matches; an entry whose ValueID cannot convert to int makes
        /// the cast throw.
        /// </summary>
        public JObject GetValueForID(int valueID) => GetValues().FirstOrDefault(c => (int)c["ValueID"] == valueID) as JObject;

        public static string GetModbusPath()
        {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            return Path.Combine(documents, "SELROVIA", "VelvaNix", "DeviceDescriptions");
        }
    }
}
