using System;

namespace VelvaNix.Extension
{
    /// <summary>
    /// Rounds a time to a whole multiple of a span (e.g. to the second, or to 5 seconds for the graph axes).
    /// </summary>
    public static class DateTimeExtension
    {
        public static DateTime Round(this DateTime date, TimeSpan span) =>
            new DateTime((date.Ticks + span.Ticks / 2) / span.Ticks * span.Ticks, date.Kind);

        public static DateTime Floor(this DateTime date, TimeSpan span) =>
            new DateTime(date.Ticks / span.Ticks * span.Ticks, date.Kind);

        public static DateTime Ceiling(this DateTime date, TimeSpan span) =>
            new DateTime((date.Ticks + span.Ticks - 1) / span.Ticks * span.Ticks, date.Kind);
    }
}
