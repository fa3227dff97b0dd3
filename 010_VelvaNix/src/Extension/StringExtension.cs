namespace VelvaNix.Extension
{
    public static class StringExtension
    {
        /// <summary>
        /// The text with its first character in upper case, e.g. "from (time)" as a column header.
        /// </summary>
        public static string FirstCharToUpper(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
