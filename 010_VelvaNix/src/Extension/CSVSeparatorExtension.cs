using VelvaNix.Model;
using VelvaNix.Properties;

namespace VelvaNix.Extension
{
    /// <summary>
    /// The CSV separator setting as text: its name for the settings list, and the separator it stands for.
    /// Default follows the culture (';' where the decimal mark is a comma).
    /// </summary>
    public static class CSVSeparatorExtension
    {
        public static string ToFriendlyString(this AppSettingsModel.CSVSeparator separator)
        {
            switch (separator)
            {
                case AppSettingsModel.CSVSeparator.Comma:
                    return Resources.Comma;
                case AppSettingsModel.CSVSeparator.Semicolon:
                    return Resources.Semicolon;
                default:
                    return Resources.DefaultCommaSeperator;
            }
        }

        public static string ToCommaSeparator(this AppSettingsModel.CSVSeparator separator)
        {
            switch (separator)
            {
                case AppSettingsModel.CSVSeparator.Comma:
                    return ",";
                case AppSettingsModel.CSVSeparator.Semicolon:
                    return ";";
                default:
                    return Tools.Helper.FormatHelper.GetCommaSeparator();
            }
        }
    }
}
