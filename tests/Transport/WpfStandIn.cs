using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Tools.Interfaces;

namespace VelvaNix.Tests.Transport
{
    /// <summary>
    /// 001 hands its work to the UI thread through MVVM Light's DispatcherHelper, which needs WPF's
    /// dispatcher (WindowsBase), missing on .NET for Linux. So 001 and MVVM Light's platform
    /// assembly are loaded here in a load context of their own, where WindowsBase is the stand-in
    /// of stubs/WindowsBase, and a UI thread initialises DispatcherHelper and runs the dispatcher,
    /// as the program's UI thread does. All other assemblies (003, 004, the 32feet stand-in) are
    /// the tests' own. As an IDispatcher it does what the program's MyDispatcherHelper does.
    /// </summary>
    internal sealed class WpfStandIn : AssemblyLoadContext, IDispatcher
    {
        public static readonly WpfStandIn Instance = new WpfStandIn();

        private readonly MethodInfo _checkBeginInvokeOnUI;

        private WpfStandIn() : base(nameof(WpfStandIn))
        {
            var dispatcherHelper = LoadFromAssemblyName(new AssemblyName("GalaSoft.MvvmLight.Platform"))
                .GetType("GalaSoft.MvvmLight.Threading.DispatcherHelper", true);
            _checkBeginInvokeOnUI = dispatcherHelper.GetMethod("CheckBeginInvokeOnUI");
            var initialised = new ManualResetEventSlim();
            new Thread(() =>
            {
                dispatcherHelper.GetMethod("Initialize").Invoke(null, null);
                initialised.Set();
                LoadFromAssemblyName(new AssemblyName("WindowsBase"))
                    .GetType("System.Windows.Threading.Dispatcher", true).GetMethod("Run").Invoke(null, null);
            }) { IsBackground = true, Name = "UI" }.Start();
            initialised.Wait();
        }

        protected override Assembly Load(AssemblyName name) => name.Name switch
        {
            "WindowsBase" => LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "WpfStandIn", "WindowsBase.dll")),
            "GalaSoft.MvvmLight.Platform" or "BTCommandCommunication" => LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")),
            _ => null
        };

        public T Create<T>(string typeName, params object[] args) =>
            (T)Activator.CreateInstance(LoadFromAssemblyName(new AssemblyName("BTCommandCommunication")).GetType(typeName, true), args);

        public void CheckBeginInvokeOnUI(Action action) => _checkBeginInvokeOnUI.Invoke(null, new object[] { action });

        /// <summary>
        /// Runs the action on the UI thread, where the program calls 001.
        /// </summary>
        public Task OnUI(Action action)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            CheckBeginInvokeOnUI(() =>
            {
                action();
                done.SetResult();
            });
            return done.Task;
        }
    }
}
