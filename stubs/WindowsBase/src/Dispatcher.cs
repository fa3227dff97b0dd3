// Stand-in for WPF's System.Windows.Threading.Dispatcher (see WindowsBase.csproj): each thread has
// its dispatcher; work begun on it from other threads waits in its queue until that thread runs
// it in Run, in the order it came.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Dispatcher(Thread thread)
        {
            Thread = thread;
        }

        public static Dispatcher CurrentDispatcher => _current ?? (_current = new Dispatcher(Thread.CurrentThread));

        public Thread Thread { get; }

        public bool CheckAccess() => Thread == Thread.CurrentThread;

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            _queue.Add(() => method.DynamicInvoke(args));
            return new DispatcherOperation();
        }

        /// <summary>
        /// Runs the work queued to the current thread's dispatcher until it is shut down.
        /// </summary>
        public static void Run()
        {
            foreach (var work in CurrentDispatcher._queue.GetConsumingEnumerable())
            {
                work();
            }
        }

        public void InvokeShutdown() => _queue.CompleteAdding();
    }

    /// <summary>
    /// Work begun on a dispatcher.
    /// </summary>
    public sealed class DispatcherOperation
    {
    }
}
