using System;

namespace Tools.Converter
{
    /// <summary>
    /// Names the text that an enum field shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NameValueConverterAttribute : Attribute
    {
        public string StaticString { get; set; }
    }
}
