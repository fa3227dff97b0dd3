/*
 * Decides whether a device's firmware is new enough. The unit type picks a group, and the group's
 * software version is compared against a minimum from the private enum. Unit types that are not
 * listed always pass. UpdateText holds the resource text for prompting an update.
 */
using SELROVIA.DADEx.Types;

namespace VelvaNix.Helper
{
    public static class FirmwareHelper
    {
        public static readonly string UpdateText = Properties.Resources.UpdateDevice;

        public static bool Check(DeviceInfo32 deviceInfo)
        {
            switch (deviceInfo.UnitType)
            {

                case 10830:
                case 10831:
                case 10832:
                case 10833:
                case 10834:
                case 10835:
                case 10836:
                case 10837:
                case 10838:
                case 10839:
                case 10840:
                case 10841:
                case 10842:
                case 10843:
                case 10844:
                case 10845:
                case 10846:
                case 10847:
                    // The software version's IsSwiss flag selects the _CH minimum. For example,
                    // version 17050 passes when not Swiss, but a Swiss device needs at least
                    // 20000.
                    return deviceInfo.Softwareversion >= (deviceInfo.Softwareversion.IsSwiss ? (ushort)SupportedFirmware.SPECTRAplus_CH : (ushort)SupportedFirmware.SPECTRAplus);

                case 10911:
                case 11070:
                case 11071:
                case 11074:
                case 11075:
                case 11076:
                case 11077:
                    return deviceInfo.Softwareversion >= (ushort)SupportedFirmware.DELTAsmart;

                case 11281:
                case 11282:
                case 11283:
                case 11286:
                    return deviceInfo.Softwareversion >= (ushort)SupportedFirmware.DM9600;

                case 10990:
                    return deviceInfo.Softwareversion >= (ushort)SupportedFirmware.MFplus;

                case 11020:
                    return deviceInfo.Softwareversion >= (ushort)SupportedFirmware.NOVAcompact;

                case 10930:
                    return deviceInfo.Softwareversion >= (deviceInfo.Softwareversion.IsSwiss ? (ushort)SupportedFirmware.NOVAplus_CH : (ushort)SupportedFirmware.NOVAplus);

                // Unknown unit types are never reported as outdated.
                default:
                    return true;
            }
        }


        /// <summary>
        /// Two members share the value 20000, which C# enums allow; every value fits the ushort
        /// range used by the casts above.
        /// </summary>
        enum SupportedFirmware
        {
            SPECTRAplus = 17050,
            SPECTRAplus_CH = 20000,
            DELTAsmart = 10710,
            DM9600 = 10110,
            MFplus = 18080,
            NOVAcompact = 10190,
            NOVAplus = 12195,
            NOVAplus_CH = 20000,

        }
    }
}
