/*
 * WPF validation rules that accept or reject a bound string by matching it against one regex each.
 * A mismatch returns an invalid result carrying a fixed message. The value must be a string; a
 * null makes IsMatch throw.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace VelvaNix.Validation
{
    public class IPValidationRule : ValidationRule
    {
        Regex _regex = new Regex(@"^((\d{1,3})\.){3}(\d{1,3})$", RegexOptions.Singleline);
        private const string _message = "Incorrect IP address!";
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return _regex.IsMatch((string)value) ? ValidationResult.ValidResult : new ValidationResult(false, _message);
        }
    }

    public class TimeSpanValidation : ValidationRule
    {
        /// <summary>
        /// Hours 0 to 23 with one or two digits, then two-digit minutes and seconds: "7:05:00" and
        /// "23:59:59" pass, "24:00:00" fails.
        /// </summary>
        readonly Regex _regex = new Regex(@"^(?:\d|[01]\d|2[0-3]):[0-5]\d:[0-5]\d$", RegexOptions.Singleline);
        private const string _message = "No valid time span!";
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return _regex.IsMatch((string)value) ? ValidationResult.ValidResult : new ValidationResult(false, _message);
        }
    }
}
