// Stand-in for the test host: WPF's System.Windows.Window (see PresentationFramework.csproj), as an
// owner of message boxes only; nothing is shown.
namespace System.Windows
{
    public class Window
    {
    }
}
