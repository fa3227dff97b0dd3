// Stand-in for the test host: WPF's System.Windows.Visibility (see PresentationCore.csproj), with
// WPF's values; the view models keep it in fields, so loading them needs the type.
namespace System.Windows
{
    public enum Visibility : byte
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }
}
