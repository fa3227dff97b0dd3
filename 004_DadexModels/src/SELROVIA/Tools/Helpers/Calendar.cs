using System;

namespace SELROVIA.Tools.Helpers
{
    /// <summary>
    /// Dates as the device counts them: seconds since a base date.
    /// </summary>
    public static class Calendar
    {
        public enum DateType
        {
            D1970
        }

        private static DateTime BaseOf(DateType type) => new DateTime(1970, 1, 1);

        public static DateTime UInt32ToDateTime(uint seconds, DateType type) => BaseOf(type).AddSeconds(seconds);

        public static uint DateTimeToUInt32(DateTime date, DateType type) => (uint)(date - BaseOf(type)).TotalSeconds;
    }
}
