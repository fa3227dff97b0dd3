using System;
using System.Collections.Generic;
using System.Management;

namespace SELROVIA.Modbus
{
    public static class WMIHelper
    {
        /// <summary>
        /// Liest alle angeschlossenen COM-Ports
        /// </summary>
        /// <returns>Liste der verfügbaren Ports</returns>
        public static List<string> GetPortNames()
        {
            // Queries Plug and Play devices of one device class through WMI.
            var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");
            var ports = new List<string>();
            foreach (ManagementObject p in searcher.Get())
            {
                // A device missing Description or Name is skipped rather than ending the
                // search.
                try
                {
                    string desc = p["Description"].ToString();
                    string fullName = p["Name"].ToString();
                    string name = fullName.Substring(fullName.LastIndexOf("(COM") + 1).TrimEnd(')');
                    // Only ports whose description contains "USB Serial Port" are listed; other
                    // COM ports are left out.
                    if (desc.Contains("USB Serial Port"))
                        ports.Add(name);
                }
                catch (Exception)
                { }
            }
            return ports;
        }
    }
}
