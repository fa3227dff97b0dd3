/*
 * Names two window choices, with First as the zero default.
 */
namespace VelvaNix.View.Windows
{
    public enum CWindow
    {
        First,
        Second
    }
}
