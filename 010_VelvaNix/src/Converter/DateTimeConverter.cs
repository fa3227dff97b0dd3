using System;
using System.Globalization;
using System.Windows.Data;

namespace VelvaNix.Converter
{
    /// <summary>
    /// Turns a date into its short date text, e.g. to name the group of all measurements of one day.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("d", culture) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTime.TryParse(value as string, culture, DateTimeStyles.None, out var date) ? (object)date : value;
        }
    }
}
