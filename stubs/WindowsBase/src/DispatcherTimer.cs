// Stand-in for the test host: WPF's System.Windows.Threading.DispatcherTimer (see
// WindowsBase.csproj). Each time its interval has passed, its tick is queued to its dispatcher at
// its priority and runs on the dispatcher's thread, until the timer is stopped.
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private readonly TimeSpan _interval;
        private readonly DispatcherPriority _priority;
        private readonly EventHandler _tick;
        private readonly Dispatcher _dispatcher;
        private Timer _timer;
        private bool _isEnabled;

        /// <summary>
        /// A timer that starts at once.
        /// </summary>
        public DispatcherTimer(TimeSpan interval, DispatcherPriority priority, EventHandler callback, Dispatcher dispatcher)
        {
            _interval = interval;
            _priority = priority;
            _tick = callback;
            _dispatcher = dispatcher;
            Start();
        }

        private void Start()
        {
            _isEnabled = true;
            _timer = new Timer(_ => _dispatcher.Enqueue(_priority, OnTick), null, _interval, Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _isEnabled = false;
            _timer?.Dispose();
        }

        private void OnTick()
        {
            if (!_isEnabled) return;
            _tick(this, EventArgs.Empty);
            if (_isEnabled) Start();
        }
    }
}
