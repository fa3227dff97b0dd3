/*
 * Lists close-key options, with None as the zero default.
 */
namespace VelvaNix.View.Windows
{
    public enum CloseKey
    {
        None,
        Esc
    }
}
