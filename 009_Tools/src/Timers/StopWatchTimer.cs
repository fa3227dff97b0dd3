/*
 * Raises Elapsed repeatedly on thread-pool tasks, first after a due time and then about once per
 * interval, shortening each wait to offset the previous overshoot. Construction starts the chain
 * without awaiting it. CheckElapsed waits and fires the callback, then CheckDifference computes
 * the next wait and restarts the stopwatch. The pair loops until Dispose nulls the stopwatch.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Tools.Timers
{
    public class StopWatchTimer : IDisposable
    {
        #region Private Properties

        private Stopwatch _stopWatch;
        private TimeSpan _dueTime;
        private TimeSpan _interval;
        private TimeSpan _defaultInterval;

        #endregion

        #region Public Properties

        public Elapsed Elapsed { get; set; }

        #endregion

        /// <summary>
        /// Creates no stopwatch and starts no loop, so Elapsed never fires from an instance built
        /// this way.
        /// </summary>
        public StopWatchTimer() { }
        #region Constructors

        public StopWatchTimer(Elapsed elapsed, TimeSpan dueTime, TimeSpan interval)
        {
            _stopWatch = new Stopwatch();
            _dueTime = dueTime;
            _defaultInterval = _interval = interval;
            Elapsed = elapsed;
            Init();
        }

        #endregion

        #region Methods

        private Task Init()
        {
            return Task.Run(async () =>
            {
                await Task.Delay(_dueTime);
                _stopWatch.Start();
                CheckElapsed();
            });
        }

        private Task CheckElapsed()
        {
            return Task.Run(async () =>
            {

                // Spins until the wait elapses; once Dispose nulls the stopwatch, the lifted
                // comparison is false and the loop exits.
                while (_stopWatch?.Elapsed < _interval)
                { }

                await Task.Run(() =>
                {
                    Elapsed?.Invoke(this, EventArgs.Empty);

                });
                _ = CheckDifference();
            });
        }

        private Task CheckDifference()
        {
            if (_stopWatch != null)
            {
                if (_stopWatch?.Elapsed > _defaultInterval)
                {
                    try
                    {
                        // Subtracts the overshoot from the next wait: with a 1000 ms interval and
                        // 1030 ms measured (which includes handler time), the next wait is 970 ms.
                        _interval += _interval.Subtract(_stopWatch.Elapsed);
                        // Floors the correction: with a 1000 ms default, a computed 790 ms falls
                        // below 800 ms and reverts to 1000 ms.
                        if (_interval < _defaultInterval.Subtract(TimeSpan.FromMilliseconds(200)))
                        {
                            _interval = _defaultInterval;
                        }
                    }
                    catch (Exception)
                    {
                        _interval = _defaultInterval;
                    }
                }
                else
                {
                    _interval = _defaultInterval;
                }
                _stopWatch?.Restart();

                return CheckElapsed();
            }
            // Reached after Dispose, which ends the loop.
            return Task.CompletedTask;
        }


        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion

        #region Private Methods

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Elapsed = null;
                _interval = TimeSpan.Zero;
                _dueTime = TimeSpan.Zero;
                if (_stopWatch != null)
                {
                    _stopWatch.Stop();
                    _stopWatch = null;
                }
            }
        }


        #endregion
    }
}
