/*
 * Runs a countdown indicator driven by messenger requests. A CounterTimeMessage that carries a
 * TimeSpan stops any running Counter, replaces it with a new one and starts it. A message without
 * a TimeSpan stops the current counter and hides everything. While the counter runs, its change
 * callback shows red in the last minute and yellow in the last ten seconds, and the finish
 * callback switches to green. The four flags raise change notifications through Set.
 */
using GalaSoft.MvvmLight;
using Tools.Helper;

namespace VelvaNix.ViewModel.Common
{
    public class CounterViewModel : ViewModelBase
    {
        #region Fields
        private bool _isGreenVisible;
        private bool _isYellowVisible;
        private bool _isRedVisible;
        private bool _isLabelVisible;

        private Tools.Helper.Counter _counter;
        #endregion

        public CounterViewModel()
        {
            // Listens for CounterTimeMessage on the default token. The pattern below decides
            // whether this message starts a countdown or stops one.
            MessengerInstance.Register<Message.CounterTimeMessage>(this, (msg) =>
            {
                // Matches only when msg.TimeSpan actually holds a TimeSpan. Any other value,
                // including null, takes the stop branch.
                if (msg.TimeSpan is System.TimeSpan timeSpan)
                {
                    // Stops the counter from an earlier message before it is replaced. On the
                    // first message Counter is null, and the null-conditional skips the call.
                    Counter?.Stop();
                    // Clears all three colours so the new countdown begins with only the label
                    // showing.
                    IsGreenVisible = false;
                    IsYellowVisible = false;
                    IsRedVisible = false;
                    IsLabelVisible = true;
                    Counter = new Tools.Helper.Counter(timeSpan)
                    {
                        OnChanged = OnCounterChanged,
                    };
                    Counter.OnFinished += OnCounterFinished;
                    // Multicast handlers run in the order added, so the view model switches to
                    // green before the sender's own OnFinished callback runs.
                    Counter.OnFinished += msg.OnFinished;
                    Counter.Start();
                }
                else
                {
                    // A stop request that arrives before any counter has existed is ignored, and
                    // the flags keep their values.
                    if (Counter != null)
                    {
                        IsLabelVisible = false;
                        IsGreenVisible = false;
                        IsYellowVisible = false;
                        IsRedVisible = false;

                        Counter.Stop();
                    }
                }
            });
        }
        /// <summary>
        /// Once green is set, OnCounterChanged makes no further changes. Green stays until the next
        /// start message resets the flags.
        /// </summary>
        private void OnCounterFinished(System.TimeSpan obj)
        {
            IsYellowVisible = false;
            IsGreenVisible = true;
        }
        /// <summary>
        /// The red check runs first because the yellow window lies inside the red one. Example with
        /// a 90 s countdown: at 60 s left red turns on, and at 10 s red turns off and yellow on.
        /// Example with a 5 s countdown: the first tick turns red on, then the second check turns
        /// it off and yellow on in the same call.
        /// </summary>
        private void OnCounterChanged(System.TimeSpan obj)
        {
            if (!IsGreenVisible)
            {
                if (!IsRedVisible && !IsYellowVisible && IsRedStage())
                {
                    IsRedVisible = true;
                }

                if (!IsYellowVisible && IsYellowStage())
                {
                    IsRedVisible = false;
                    IsYellowVisible = true;
                }
            }
        }
        /// <summary>
        /// Yellow stage means 10 seconds or less remain.
        /// </summary>
        private bool IsYellowStage() => Counter.TimeToGo.TotalSeconds <= 10;
        /// <summary>
        /// Red stage means 60 seconds or less remain (TotalMinutes ≤ 1). This range includes the
        /// yellow stage.
        /// </summary>
        private bool IsRedStage() => Counter.TimeToGo.TotalMinutes <= 1;
        #region Properties
        public bool IsGreenVisible
        {
            get => _isGreenVisible;
            set => Set(ref _isGreenVisible, value);
        }
        public bool IsYellowVisible
        {
            get => _isYellowVisible;
            set => Set(ref _isYellowVisible, value);
        }
        public bool IsRedVisible
        {
            get => _isRedVisible;
            set => Set(ref _isRedVisible, value);
        }
        public bool IsLabelVisible
        {
            get => _isLabelVisible;
            set => Set(ref _isLabelVisible, value);
        }
        public Counter Counter
        {
            get => _counter;
            set => Set(ref _counter, value);
        }
        #endregion
    }
}
