/*
 * Adapts MvvmLight's DispatcherHelper to IDispatcher: the action runs on the UI thread, directly
 * when already there.
 */
using GalaSoft.MvvmLight.Threading;
using System;
using Tools.Interfaces;

namespace VelvaNix.Helper
{
    public class MyDispatcherHelper : IDispatcher
    {

        public void CheckBeginInvokeOnUI(Action action)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(action);
        }
    }
}
