// Stand-in for the test host: WPF's System.Windows.Threading.Dispatcher (see WindowsBase.csproj).
// Each thread has its dispatcher; work begun on it from any thread waits in its queue until that
// thread runs it in Run, the highest priority first and, within a priority, in the order it came.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        // One queue per priority, indexed by its value (Inactive 0 .. Send 10).
        private readonly Queue<Action>[] _queues = new Queue<Action>[(int)DispatcherPriority.Send + 1];

        private Dispatcher(Thread thread)
        {
            Thread = thread;
            for (var i = 0; i < _queues.Length; i++) _queues[i] = new Queue<Action>();
        }

        public static Dispatcher CurrentDispatcher => _current ?? (_current = new Dispatcher(Thread.CurrentThread));

        public Thread Thread { get; }

        public bool CheckAccess() => Thread == Thread.CurrentThread;

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            Enqueue(DispatcherPriority.Normal, () =>
            {
                try
                {
                    method.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    // WPF throws what the method threw, unwrapped.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            });
            return new DispatcherOperation();
        }

        /// <summary>
        /// Runs the callback on the dispatcher's thread and returns when it has run: at once on that
        /// thread, else first of all queued work (WPF's Send priority). What it throws is thrown here.
        /// </summary>
        public void Invoke(Action callback)
        {
            if (CheckAccess())
            {
                callback();
                return;
            }
            ExceptionDispatchInfo thrown = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(DispatcherPriority.Send, () =>
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        thrown = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            thrown?.Throw();
        }

        internal void Enqueue(DispatcherPriority priority, Action work)
        {
            lock (_queues)
            {
                _queues[(int)priority].Enqueue(work);
                Monitor.Pulse(_queues);
            }
        }

        /// <summary>
        /// Runs the work queued to the current thread's dispatcher until a piece of it throws (WPF
        /// then raises it as unhandled). While it runs, awaits on this thread come back to it.
        /// </summary>
        public static void Run()
        {
            var dispatcher = CurrentDispatcher;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher));
            while (true)
            {
                dispatcher.Next()();
            }
        }

        // The oldest work of the highest priority; Inactive work is never run.
        private Action Next()
        {
            lock (_queues)
            {
                while (true)
                {
                    for (var priority = (int)DispatcherPriority.Send; priority > (int)DispatcherPriority.Inactive; priority--)
                    {
                        if (_queues[priority].Count > 0) return _queues[priority].Dequeue();
                    }
                    Monitor.Wait(_queues);
                }
            }
        }
    }

    /// <summary>
    /// Work begun on a dispatcher.
    /// </summary>
    public sealed class DispatcherOperation
    {
    }
}
