using System;

namespace Tools.Interfaces
{
    /// <summary>
    /// Runs an action on the UI thread: at once when called there, else queued to it.
    /// </summary>
    public interface IDispatcher
    {
        void CheckBeginInvokeOnUI(Action action);
    }
}
