// Stand-in for the maker's General.Security.SteganographyHelper (not in the repository), written
// from the caller in 010_VelvaNix (LicenseHelper). It ALWAYS refuses: it decodes nothing from the
// image and returns no key, so no licence can be validated against one.
using System.Drawing;

namespace General.Security
{
    public static class SteganographyHelper
    {
        /// <summary>
        /// Returns null: the stand-in reads no text (and so no public key) out of the bitmap.
        /// </summary>
        public static string extractText(Bitmap bmp)
        {
            return null;
        }
    }
}
