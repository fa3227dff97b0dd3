using System;
using System.Globalization;

namespace Tools.Helper
{
    /// <summary>
    /// Number and date formatting in the program's current culture.
    /// </summary>
    public static class FormatHelper
    {
        public static CultureInfo GetCultureInfo() => CultureInfo.CurrentCulture;

        /// <summary>
        /// The CSV column separator: ';' where the culture's decimal separator is a comma.
        /// </summary>
        public static string GetCommaSeparator() => GetCultureInfo().NumberFormat.NumberDecimalSeparator == "," ? ";" : ",";

        /// <summary>
        /// A fixed-point format with the given number of decimals, e.g. "F2".
        /// </summary>
        public static string GetStringFormat(uint digits) => "F" + digits;

        public static string ToStringWithDigits(this double value, uint digits) => value.ToString(GetStringFormat(digits), GetCultureInfo());

        /// <summary>
        /// The value as double; NaN when there is none or it does not convert.
        /// </summary>
        public static double ToDoubleOrNan(this object value)
        {
            try
            {
                return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
