using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// One file of the device descriptions (DeviceDescriptions/*.json): a device type (Type
    /// "Device") with the registers of its live, status and firmware-update values, or the shared
    /// value list Values.json (Type "Values") that names the values by ValueID.
    /// </summary>
    public class Root
    {
        public string Type { get; set; }

        public string Version { get; set; }

        public int DeviceID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The TCP port the device type listens on.
        /// </summary>
        public int? Port { get; set; }

        /// <summary>
        /// Most registers the device answers in one request.
        /// </summary>
        public int? MaxRegisterLength { get; set; }

        public List<Value> Values { get; set; }

        public List<Value> LiveValues { get; set; }

        public List<Value> StatusValues { get; set; }

        public List<Value> UpdateValues { get; set; }

        /// <summary>
        /// Takes over the other description; the value lists are copied, the values are shared.
        /// </summary>
        public void Copy(Root other)
        {
            Type = other.Type;
            Version = other.Version;
            DeviceID = other.DeviceID;
            Name = other.Name;
            Port = other.Port;
            MaxRegisterLength = other.MaxRegisterLength;
            Values = other.Values?.ToList();
            LiveValues = other.LiveValues?.ToList();
            StatusValues = other.StatusValues?.ToList();
            UpdateValues = other.UpdateValues?.ToList();
        }

        public void SetLiveValues(List<Value> liveValues) => LiveValues = liveValues;
    }
}
