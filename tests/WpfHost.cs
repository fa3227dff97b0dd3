using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaNix.Tests
{
    /// <summary>
    /// The WPF host of the tests. The program's parts touch WPF (MVVM Light's DispatcherHelper, the
    /// wait cursor, message boxes), which .NET on Linux lacks, and .NET's own WindowsBase facade
    /// stands in the default load context. So every assembly beside the tests (the parts, their
    /// stand-ins and packages, MVVM Light, and this test assembly itself) is loaded again in this
    /// load context, where WindowsBase, PresentationCore, PresentationFramework and
    /// System.Windows.Forms are the stand-ins in WpfHost/ (stubs/). Only xunit and .NET itself are
    /// shared with the default context. As the program's App does at start, a UI thread initialises
    /// DispatcherHelper and runs the dispatcher.
    /// A test runs its body here: <c>[Fact] public Task X() =&gt; WpfHost.Run(typeof(Body), nameof(Body.X));</c>
    /// (as tests/Transport/BluetoothTransportTests.cs does).
    /// </summary>
    internal sealed class WpfHost : AssemblyLoadContext
    {
        /// <summary>
        /// How long one body may take before the test fails.
        /// </summary>
        private static readonly TimeSpan Limit = TimeSpan.FromMinutes(2);

        /// <summary>
        /// The parts and stand-ins block pool threads (synchronous socket reads, waits); with .NET's
        /// minimum of one pool thread per core, the answers a test waits for (the Modbus master's
        /// 300 ms read time-out) can come too late.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void EnoughPoolThreads() => ThreadPool.SetMinThreads(64, 64);

        private static readonly Lazy<WpfHost> Instance = new Lazy<WpfHost>(() => new WpfHost());

        // One body at a time, as one user works the program: the stand-ins' records are theirs.
        private static readonly SemaphoreSlim OneAtATime = new SemaphoreSlim(1);

        private readonly object _dispatcher;
        private readonly MethodInfo _beginInvoke;
        private Task _body = Task.CompletedTask;
        private bool _timedOut;
        private TaskCompletionSource _uiFailure = new TaskCompletionSource();

        private WpfHost() : base(nameof(WpfHost))
        {
            var dispatcherType = LoadFromAssemblyName(new AssemblyName("WindowsBase")).GetType("System.Windows.Threading.Dispatcher", true);
            var dispatcherHelper = LoadFromAssemblyName(new AssemblyName("GalaSoft.MvvmLight.Platform")).GetType("GalaSoft.MvvmLight.Threading.DispatcherHelper", true);
            _beginInvoke = dispatcherType.GetMethod("BeginInvoke", new[] { typeof(Delegate), typeof(object[]) });
            var started = new TaskCompletionSource<object>();
            new Thread(() =>
            {
                dispatcherHelper.GetMethod("Initialize").Invoke(null, null);
                started.SetResult(dispatcherType.GetProperty("CurrentDispatcher").GetValue(null));
                while (true)
                {
                    try
                    {
                        dispatcherType.GetMethod("Run").Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                    }
                    catch (Exception e)
                    {
                        // What WPF would raise as unhandled fails the running test; the UI thread goes on.
                        _uiFailure.TrySetException(e);
                    }
                }
            }) { IsBackground = true, Name = "UI" }.Start();
            _dispatcher = started.Task.Result;
        }

        protected override Assembly Load(AssemblyName name)
        {
            if (name.Name.StartsWith("xunit", StringComparison.Ordinal)) return null;
            foreach (var folder in new[] { Path.Combine(AppContext.BaseDirectory, nameof(WpfHost)), AppContext.BaseDirectory })
            {
                // The program itself is VelvaNix.exe.
                foreach (var path in new[] { Path.Combine(folder, name.Name + ".dll"), Path.Combine(folder, name.Name + ".exe") })
                    if (File.Exists(path)) return LoadFromAssemblyPath(path);
            }
            return null;
        }

        /// <summary>
        /// Runs the method of the test assembly's type in the host, on its UI thread: a static one,
        /// or one of a new instance, which is disposed after it if it is IDisposable. A method that
        /// returns a Task is awaited; its awaits come back to the UI thread. What it throws fails
        /// the test as it is.
        /// </summary>
        public static async Task Run(Type type, string method)
        {
            var host = Instance.Value;
            await OneAtATime.WaitAsync();
            try
            {
                // A body that an error on the UI thread ended early may still run: it is waited for.
                if (!host._body.IsCompleted && (host._timedOut || await Task.WhenAny(host._body, Task.Delay(Limit)) != host._body))
                {
                    host._timedOut = true;
                    throw new TimeoutException("An earlier test still holds the UI thread.");
                }
                host._uiFailure = new TaskCompletionSource();
                var started = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
                host._beginInvoke.Invoke(host._dispatcher, new object[] { (Action)(() => started.SetResult(host.Start(type, method))), Array.Empty<object>() });
                host._body = await started.Task;
                var ended = await Task.WhenAny(host._body, host._uiFailure.Task, Task.Delay(Limit));
                if (ended != host._body && ended != host._uiFailure.Task)
                {
                    host._timedOut = true;
                    throw new TimeoutException($"{type.Name}.{method} did not end within {Limit}.");
                }
                await ended;
            }
            finally
            {
                OneAtATime.Release();
            }
        }

        // On the UI thread: the test assembly's Inside.Run in the host.
        private Task Start(Type type, string method)
        {
            try
            {
                var inside = LoadFromAssemblyName(type.Assembly.GetName()).GetType(typeof(Inside).FullName, true);
                return (Task)inside.GetMethod(nameof(Inside.Run)).Invoke(null, new object[] { type.FullName, method });
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        /// <summary>
        /// The part of the host that runs in it, on the UI thread: it starts each test with the
        /// stand-ins' records empty and runs the test's method.
        /// </summary>
        public static class Inside
        {
            public static async Task Run(string typeName, string methodName)
            {
                System.Windows.MessageBox.Answers.Clear();
                System.Windows.MessageBox.Shown.Clear();
                System.Windows.Forms.MessageBox.Answers.Clear();
                System.Windows.Forms.MessageBox.Shown.Clear();
                Microsoft.Win32.OpenFileDialog.Answers.Clear();
                Microsoft.Win32.SaveFileDialog.Answers.Clear();

                const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
                var type = typeof(Inside).Assembly.GetType(typeName, true);
                var method = type.GetMethod(methodName, Any | BindingFlags.Static | BindingFlags.Instance);
                var target = method.IsStatic ? null : Activator.CreateInstance(type, Any | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
                try
                {
                    if (method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null) is Task task) await task;
                }
                finally
                {
                    (target as IDisposable)?.Dispose();
                }
            }
        }
    }
}
