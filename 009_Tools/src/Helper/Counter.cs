/*
 * Counts down a fixed span on a thread-pool timer, reporting progress through PropertyChanged and
 * OnChanged and signalling the end through OnFinished. Start restarts the stopwatch and schedules
 * a tick every 10 ms. Each tick recomputes TimeToGo from the stopwatch, and the first tick past
 * Span calls Stop, which tears down the timer and clears both callbacks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Tools.Helper
{
    public class Counter : INotifyPropertyChanged
    {
        #region Private properties

        private readonly Stopwatch _stopWatch = new Stopwatch();
        private Timer _timer;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public Action<TimeSpan> OnChanged;
        public event Action<TimeSpan> OnFinished;

        #endregion

        #region Public Properties

        public TimeSpan Span { get; private set; }

        public TimeSpan TimeToGo
        {
            get
            {
                var time = Span;
                time = time.Subtract(_stopWatch.Elapsed);
                // Truncates to whole seconds: Span 10 s minus 2.7 s elapsed gives 7.3 s, which is
                // reported as 7 s.
                return TimeSpan.FromSeconds((int) time.TotalSeconds);
            }
        }

        public Counter(TimeSpan stopSpan)
        {
            Span = stopSpan;
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            _stopWatch.Reset();
            _stopWatch.Start();
            // A due time of 0 fires the first tick at once, and the stopwatch is passed as state
            // so the callback reads the same instance.
            _timer = new Timer(OnTimerChanged, _stopWatch, 0, 10);
        }

        public void Stop()
        {

            if (_timer != null)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
                _timer.Dispose();

                _timer = null;
            }

            _stopWatch.Stop();
            // Handlers are dropped here, so callers must reattach them before the next Start.
            OnFinished = null;
            OnChanged = null;
        }

        #endregion

        #region Private Events

        private void OnTimerChanged(object state)
        {
            if (!(state is Stopwatch stopWatch))
            {
                return;
            }

            OnPropertyChanged(nameof(TimeToGo));
            if (stopWatch.Elapsed.CompareTo(Span) > 0)
            {
                OnFinished?.Invoke(stopWatch.Elapsed);
                Stop();
            }

            // On the finishing tick this runs after Stop has already cleared OnChanged, so nothing
            // is invoked.
            OnChanged?.Invoke(stopWatch.Elapsed);
        }

        #endregion

        #region Helpers

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
