using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SELROVIA.Modbus.Helper
{
    public static class WMIHelper
    {
        public static List<String> GetPortNames()
        {
            // The class GUID selects the Ports (COM and LPT) device class.
            var searcher = new ManagementObjectSearcher("root\\CIMV2",
               "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");

            List<String> comDescriptions = new List<String>();
            foreach (var queryObj in searcher.Get())
            {
                // An entry lacking Description or Name throws on ToString and is skipped, so
                // one odd device does not abort the whole scan.
                try
                {
                    String Description = queryObj["Description"].ToString();
                    String Name = queryObj["Name"].ToString();
                    String ComPort = Name.Substring(Name.LastIndexOf("(COM") + 1).TrimEnd(')');

                    // The match is case-sensitive; the COM name is taken from "... (COMn)".
                    if (Description.Contains("USB Serial Port"))
                        comDescriptions.Add(ComPort);
                }
                catch (Exception)
                {
                }
            }
            return comDescriptions;
        }
    }
}
