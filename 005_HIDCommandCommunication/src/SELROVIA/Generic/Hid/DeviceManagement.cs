// The maker's device enumeration (SELROVIA.Generic.Hid.DeviceManagement) is not in the repository:
// written from its caller, HIDDeviceFinder, which asks it for the paths of the HID devices. The
// list comes from HidSharp's local device list.
using System;
using System.Linq;

namespace SELROVIA.Generic.Hid
{
    public static class DeviceManagement
    {
        /// <summary>
        /// Fills the array with the paths of the connected HID devices, as many as it holds, and
        /// tells whether any was found. Only the HID interface class is listed.
        /// </summary>
        public static bool FindDeviceFromGuid(Guid interfaceClassGuid, ref string[] devicePathName)
        {
            if (interfaceClassGuid != HidDevice.GetHidGuid())
            {
                return false;
            }
            var paths = HidSharp.DeviceList.Local.GetHidDevices().Select(device => device.DevicePath).ToArray();
            Array.Copy(paths, devicePathName, Math.Min(paths.Length, devicePathName.Length));
            return paths.Length > 0;
        }

        internal static HidSharp.HidDevice FindHidDevice(string devicePathName)
        {
            if (devicePathName == null)
            {
                return null;
            }
            return HidSharp.DeviceList.Local.GetHidDevices().FirstOrDefault(device => device.DevicePath == devicePathName);
        }
    }
}
