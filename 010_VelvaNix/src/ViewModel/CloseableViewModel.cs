/*
 * Gives derived view models a way to ask subscribers to close them.
 */
using System;
using GalaSoft.MvvmLight;

namespace VelvaNix.ViewModel
{
    public abstract class CloseableViewModel : ViewModelBase
    {
        public event EventHandler ClosingRequest;

        protected void OnClosingRequest()
        {
            // Does nothing when no handler is subscribed.
            ClosingRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
