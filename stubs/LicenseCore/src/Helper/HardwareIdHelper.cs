// Stand-in for the maker's SELROVIA.License.Core.Helper.HardwareIdHelper (not in the repository),
// written from the caller in 006_SELROVIALicenseManager (LicenseInfo). Part of the licence
// stand-in, which ALWAYS refuses a licence; this ID only identifies the machine in a licence
// request: a hash of the machine name and the processor count.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SELROVIA.License.Core.Helper
{
    public static class HardwareIdHelper
    {
        /// <summary>
        /// Four groups of four hex digits, e.g. "1A2B-3C4D-5E6F-7A8B", the same on each call on
        /// one machine.
        /// </summary>
        public static string HardwareId()
        {
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes($"{Environment.MachineName}|{Environment.ProcessorCount}"));
                string hex = BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
                return $"{hex.Substring(0, 4)}-{hex.Substring(4, 4)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}";
            }
        }
    }
}
