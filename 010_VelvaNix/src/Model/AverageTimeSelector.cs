/*
 * Pairs a number with a time description and renders both as display text, using the enum member's
 * DescriptionAttribute where one exists.
 */
namespace VelvaNix.Model
{
    using VelvaNix.Properties;
    using System;
    using System.ComponentModel;

    public class AverageTimeSelector
    {
        public int Number { get; set; }
        public TimeDesription Description { get; set; }

        public override string ToString() => string.Format("{0} {1}", Number, GetEnumDescription(Description));

        /// <summary>
        /// Looks up the field named after the value, so value must be a named member. Without the
        /// attribute, the member name is returned.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var fi = value.GetType().GetField(value.ToString());
            if (fi.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] dna)
            {
                if (dna != null && dna.Length != 0)
                    return dna[0].Description;
            }
            return value.ToString();
        }
    }
}
