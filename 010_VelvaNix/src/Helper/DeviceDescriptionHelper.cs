using SELROVIA.Modbus.Helper;
using System;
using System.IO;

namespace VelvaNix.Helper
{
    /// <summary>
    /// Installs the Modbus/MQTT device descriptions shipped beside the program (DeviceDescriptions\*.json,
    /// from 007_SELROVIAModbus) where ValuesJsonParser reads them. Run at the program's start; files
    /// already there (possibly edited by the user) are kept.
    /// </summary>
    public static class DeviceDescriptionHelper
    {
        public static void InstallMissingDeviceDescriptions()
        {
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceDescriptions");
            if (!Directory.Exists(source))
                return;
            var target = ValuesJsonParser.GetModbusPath();
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source, "*.json"))
            {
                var destination = Path.Combine(target, Path.GetFileName(file));
                if (!File.Exists(destination))
                    File.Copy(file, destination);
            }
        }
    }
}
