/*
 * One CSV cell: a date, an optional second date and the value's formatted text, with its decimal
 * mark adjusted to the field separator.
 */
using CommandCommunication.Debugging;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using System;
using Tools.Interfaces;

namespace VelvaNix.Helper
{
    public class DateText
    {
        public DateText(DateValue dateValue, string cs, Func<double, string> getFormatedValue)
        {
            Date = dateValue.Date;
            Text = CheckNumberText(getFormatedValue(dateValue.Value), cs);

            if (dateValue is DateDateValue value)
            {
                Date2 = value.Date2;
            }
        }
        /// <summary>
        /// Runs the general constructor and then sets Date2 from the typed argument.
        /// </summary>
        public DateText(DateDateValue dateValue, string cs, Func<double, string> getFormatedValue) : this((DateValue) dateValue, cs, getFormatedValue)
        {
            Date2 = dateValue?.Date2;
        }

        public DateText(DateTime date, double value, string cs, Func<double, string> getFormatedValue)
        {
            Date = date;
            Text = CheckNumberText(getFormatedValue(value), cs);
        }

        public DateTime Date { get; set; }
        public DateTime? Date2 { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// With "," as separator, commas become dots, so "12,5" becomes "12.5"; with ";", dots
        /// become commas. Any other separator, and null text, pass through unchanged. This keeps a
        /// "," separator from also appearing inside the numbers.
        /// </summary>
        public static string CheckNumberText (string text, string cs)
        {
            if (text != null)
            {
                switch (cs)
                {
                    case ",":
                        if (text.Contains(","))
                            return text.Replace(",", ".");
                        break;
                    case ";":
                        if (text.Contains("."))
                            return text.Replace(".", ",");
                        break;
                }
                return text;
            }
            else
                return text;
        }
    }
}
