/*
 * Reports progress while measurements load. Each LoadMeasurementMessage sets Index and, when
 * present, Count. Once Index reaches Count, the window is closed through a CloseWindow message on
 * the UI thread.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Modbus.Message;
using System;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class LoadMeasurementViewModel : ViewModelBase
    {
        int _index;
        int _count;

        public LoadMeasurementViewModel()
        {
            MessengerInstance.Register<LoadMeasurementMessage>(this, OnMeasurementReceived);
        }

        public int Index
        {
            get => _index;
            set
            {
                Set(ref _index, value);
                // Count holds the last zero-based index: a message count of 5 stores 4, and an
                // Index of 4 closes the window. The check runs on every set, even when Index is
                // unchanged.
                if(Index >= Count)
                    DispatcherHelper.CheckBeginInvokeOnUI(()=> MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow));
            }
        }

        public int Count
        {
            get => _count; 
            set => Set(ref _count, value);
        }

        private void OnMeasurementReceived(LoadMeasurementMessage msg)
        {
            if(msg != null)
            {
                // Count is set before Index, so the close check uses the Count from this
                // message when it carries one.
                if (msg.Count.HasValue)
                    Count = msg.Count.Value - 1;
                Index = msg.Index;
            }
        }

    }
}
