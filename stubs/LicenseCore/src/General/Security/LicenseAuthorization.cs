// Stand-in for the maker's General.Security.LicenseAuthorization (not in the repository), written
// from the callers in 006_SELROVIALicenseManager and 010_VelvaNix. It ALWAYS refuses: validation
// throws SecurityException (as LicenseHelper expects); it holds no key and checks no signature.
using System;
using System.IO;
using System.Reflection;
using System.Security;
using General.Terms;

namespace General.Security
{
    public static class LicenseAuthorization
    {
        private const string RefusedMessage =
            "The licence was refused: this build holds a stand-in for the licence library, which accepts no licence.";

        /// <summary>
        /// Where the program looks for its licence file (the registration window copies the chosen
        /// file here): %LocalAppData%\SELROVIA\&lt;entry assembly&gt;\License.lic.
        /// </summary>
        public static string LicenseFilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "SELROVIA", Assembly.GetEntryAssembly().GetName().Name, "License.lic");

        /// <summary>
        /// Always throws SecurityException: no licence passes the stand-in.
        /// </summary>
        public static void ValidateLicense(License license, string publicKey)
        {
            throw new SecurityException(RefusedMessage);
        }

        /// <summary>
        /// Always throws SecurityException: a refused licence has no valid terms.
        /// </summary>
        public static LicenseTerms GetValidTerms(License license, string publicKey)
        {
            throw new SecurityException(RefusedMessage);
        }
    }
}
