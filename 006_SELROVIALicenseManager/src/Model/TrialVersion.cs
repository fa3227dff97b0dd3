/*
 * Tracks a trial period by keeping a start date in the current user's registry and computing the
 * days left from it. Save writes the date under Software, a company key and a subkey named after
 * the entry assembly. GetDate reads it back, and GetTrialDays and Check30DaysTrial derive the
 * remaining time from TrialPeriodDays.
 */
using System;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace SELROVIA.License.Manager.Model
{
    public class TrialVersion
    {
        /// <summary>
        /// Captured once when the class is first used, so a long-running process keeps the date it
        /// started with; the day-month-year format must match the exact parse in GetDate.
        /// </summary>
        private static readonly string Timestamp = DateTime.Now.ToString("dd-MM-yyyy");

        private static readonly string valueName = "TRL";
        private static readonly string companyName = "SELROVIA";
        private const int trialMaxCount = 20;

        public const int TrialPeriodDays = 30;

        public static void Save()
        {
            string[] entryName = Assembly.GetEntryAssembly().FullName.Split(',');

            var key = Registry.CurrentUser.OpenSubKey("Software", true);
            key.CreateSubKey(companyName);

            var rc = key.OpenSubKey(companyName, true);
            rc.CreateSubKey(entryName[0]);

            var subKey = rc.OpenSubKey(entryName[0], true);
            // Stored as UTF-8 bytes, which makes it a binary registry value, and any existing
            // value is overwritten, which restarts the count.
            subKey.SetValue(valueName, Encoding.UTF8.GetBytes(Timestamp));

        }

        private static DateTime? GetDate()
        {
            var key = Registry.CurrentUser.OpenSubKey("Software", false);
            var rc = key?.OpenSubKey(companyName, false);
            string[] entryName = Assembly.GetEntryAssembly().FullName.Split(',');
            var subKey = rc?.OpenSubKey(entryName[0], false);

            // Returns null when any key level is missing or the stored text does not parse in the
            // exact format.
            if (subKey != null && DateTime.TryParseExact(Encoding.UTF8.GetString((Byte[])subKey.GetValue(valueName)), "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime value))
            {
                return value;
            }
            return null;
        }

        public static double GetTrialDays()
        {
            var value = GetDate();
            if (value != null)
            {
                DateTime savedDate = (DateTime)value;
                TimeSpan diff = DateTime.Now.Subtract(savedDate);
                // Days are fractional because the stored date has no time part: a start 10 days
                // ago, read at midday, gives 30 − 10.5 = 19.5, and after 30 or more days the
                // result is clamped to 0.
                var days = TrialPeriodDays - diff.TotalDays;
                return days > 0 ? days : 0;
            }
            // With no readable date the method throws ArgumentNullException, and Check30DaysTrial
            // passes it on to its caller.
            throw new ArgumentNullException();
        }
        
        public static bool Check30DaysTrial()
        {
            return GetTrialDays() > 0;
        }
    }
}
