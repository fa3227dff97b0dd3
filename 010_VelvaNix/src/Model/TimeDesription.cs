namespace VelvaNix.Model
{
    using System.ComponentModel;

    /// <summary>
    /// The unit of an AverageTimeSelector (averaging span in the settings); None switches averaging off.
    /// The description is the text AverageTimeSelector.ToString shows after the number.
    /// </summary>
    public enum TimeDesription
    {
        None,
        [Description("min")]
        Minute,
        [Description("h")]
        Hour,
        [Description("d")]
        Day
    }
}
