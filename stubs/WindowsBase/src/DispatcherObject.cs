// Stand-in for the test host: WPF's System.Windows.Threading.DispatcherObject (see
// WindowsBase.csproj). As in WPF, an object belongs to the dispatcher of the thread that made it.
namespace System.Windows.Threading
{
    public abstract class DispatcherObject
    {
        protected DispatcherObject()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public Dispatcher Dispatcher { get; }
    }
}
