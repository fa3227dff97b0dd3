// Stand-in for the test host: WPF's System.Windows.Application (see PresentationFramework.csproj).
// As in WPF, Current is the application created in this process, null until a test creates one;
// MainWindow is what the test sets; its Dispatcher is that of the thread that made it.
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public Window MainWindow { get; set; }
    }
}
