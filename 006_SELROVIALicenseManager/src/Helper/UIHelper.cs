using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace SELROVIA.License.Manager.Helper
{
    /// <summary>
    /// Shows the wait cursor until the dispatcher of the calling thread is idle again.
    /// </summary>
    public static class UIHelper
    {
        private static bool _isBusy;

        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy == _isBusy)
                return;

            _isBusy = busy;
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;

            if (_isBusy)
            {
                // The timer ticks once the dispatcher has worked off everything queued above
                // ApplicationIdle, i.e. when the busy work is done.
                new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, OnDispatcherIdle, Dispatcher.CurrentDispatcher);
            }
        }

        private static void OnDispatcherIdle(object sender, EventArgs e)
        {
            SetBusyState(false);
            ((DispatcherTimer)sender).Stop();
        }
    }
}
