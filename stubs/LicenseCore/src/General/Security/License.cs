// Stand-in for the maker's General.Security.License (not in the repository), written from the
// callers in 010_VelvaNix (LicenseHelper). It ALWAYS refuses: a loaded licence file is never
// accepted by LicenseAuthorization.
using System.IO;

namespace General.Security
{
    public class License
    {
        private readonly string _text;

        private License(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Reads the licence file; a missing or unreadable file throws as File.ReadAllText does.
        /// </summary>
        public static License Load(string path)
        {
            return new License(File.ReadAllText(path));
        }
    }
}
