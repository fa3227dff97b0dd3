/*
 * Converts enum values to display text and back for WPF bindings. GetText uses a field's Display
 * name first, then its NameValueConverter text, then the enum name. ConvertBack searches every
 * enum value for the matching text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Tools.Helper;

namespace Tools.Converter
{
    /// <summary>
    /// Shows an enum value by its Display or NameValueConverter text, and reads it back from that
    /// text.
    /// </summary>
    public abstract class EnumValueConverter<TEnum> : IValueConverter where TEnum : struct
    {
        public static string GetText(TEnum value)
        {
            var field = typeof(TEnum).GetField(value.ToString());
            // A value with no field of that name shows its ToString text.
            if (field == null)
                return value.ToString();
            var display = field.GetCustomAttributes(typeof(DisplayAttribute), false).OfType<DisplayAttribute>().FirstOrDefault();
            if (display != null)
                return display.Name;
            var named = field.GetCustomAttributes(typeof(NameValueConverterAttribute), false).OfType<NameValueConverterAttribute>().FirstOrDefault();
            return named?.StaticString ?? value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TEnum e ? GetText(e) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            foreach (TEnum e in Enum.GetValues(typeof(TEnum)))
            {
                if (GetText(e) == text)
                    return e;
            }
            // Text matching no value's text is parsed as an enum name or number. If that fails,
            // default(TEnum) is returned, so bad text never throws.
            return Enum.TryParse(text, out TEnum parsed) ? parsed : default(TEnum);
        }
    }
}
