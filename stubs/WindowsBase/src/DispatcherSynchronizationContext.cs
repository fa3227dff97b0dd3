// Stand-in for the test host: WPF's System.Windows.Threading.DispatcherSynchronizationContext (see
// WindowsBase.csproj): what is posted to it (e.g. the rest of an async method after an await on the
// UI thread) is queued to its dispatcher at Normal priority.
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherSynchronizationContext(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override void Post(SendOrPostCallback d, object state) => _dispatcher.Enqueue(DispatcherPriority.Normal, () => d(state));
    }
}
