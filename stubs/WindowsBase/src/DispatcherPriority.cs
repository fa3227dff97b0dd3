// Stand-in for the test host: WPF's System.Windows.Threading.DispatcherPriority (see
// WindowsBase.csproj), with WPF's values: the dispatcher runs higher values first.
namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        Invalid = -1,
        Inactive = 0,
        SystemIdle = 1,
        ApplicationIdle = 2,
        ContextIdle = 3,
        Background = 4,
        Input = 5,
        Loaded = 6,
        Render = 7,
        DataBind = 8,
        Normal = 9,
        Send = 10
    }
}
