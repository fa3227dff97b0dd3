/*
 * Converts colours channel by channel, so alpha, red, green and blue keep their values in every
 * form.
 */
using OxyPlot;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace VelvaNix.Extension
{
    /// <summary>
    /// Conversions between OxyPlot colours, WPF colours and the ARGB integers the settings store (Settings.Argbs).
    /// </summary>
    public static class ColorExtension
    {
        public static Color ToColor(this OxyColor color) => Color.FromArgb(color.A, color.R, color.G, color.B);

        public static OxyColor ToOxyColor(this Color color) => OxyColor.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// Alpha lands in the sign bit, so opaque colours give negative numbers; opaque white is
        /// -1.
        /// </summary>
        public static int ToArgb(this OxyColor color) => (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;

        /// <summary>
        /// The cast keeps the bits, so -1 becomes 0xFFFFFFFF and ToArgb's values convert back
        /// unchanged.
        /// </summary>
        public static OxyColor ToOxyColor(this int argb) => OxyColor.FromUInt32((uint)argb);

        public static int[] ToArgbs(this IEnumerable<OxyColor> colors) => colors.Select(c => c.ToArgb()).ToArray();

        public static List<OxyColor> ToOxyColors(this IEnumerable<int> argbs) => argbs.Select(a => a.ToOxyColor()).ToList();
    }
}
