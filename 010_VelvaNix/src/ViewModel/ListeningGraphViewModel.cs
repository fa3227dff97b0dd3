/*
 * Drives a live graph from messages. SelectedValues under the init token builds the plot, and the
 * same type under the update token refreshes it. Any IMRUDeviceModel message resets the model, and
 * a DELETE_CURSORS message runs the delete-cursor command if one is set. The three plot handlers
 * share one lock and block on Task.WaitAll until their async work completes, so an init, update
 * and reset never overlap, and each one finishes before the next starts.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Message;
using System;
using System.Threading.Tasks;

namespace VelvaNix.ViewModel
{
    public class ListeningGraphViewModel : BaseGraphViewModel
    {
        private readonly object _locker = new object();
        public ListeningGraphViewModel(string InitToken, string UpdateToken) : base()
        {
            MessengerInstance.Register<SelectedValues>(this, InitToken, s =>
            { 
                lock (_locker)
                {
                    Task.WaitAll(OnInitPlotAsync(s));
                }
            });

            MessengerInstance.Register<SelectedValues>(this, UpdateToken, s =>
            {
                lock (_locker)
                {
                    Task.WaitAll(OnMeasureValuesChanged(s));
                }
            });

            // Any device message resets the plot model, after a running init or update is done.
            MessengerInstance.Register<IMRUDeviceModel>(this, device =>
            {
                lock (_locker)
                {
                    ResetModel();
                }
            });

            MessengerInstance.Register<object>(this, "DELETE_CURSORS", ignore => DeleteCursorCommand?.Execute(null));
        }

        /// <summary>
        /// Runs on a thread-pool task. If there is no model yet, it initialises one first. Null
        /// values re-initialise with null and stop there. Otherwise it updates the span, the time
        /// range and the Y scale, in that order, and then redraws.
        /// </summary>
        private Task OnMeasureValuesChanged(SelectedValues selectedValues)
        {
            return Task.Run(async () =>
            {
                if (selectedValues != null && Model == null)
                {
                    await OnInitPlotAsync(selectedValues);
                }
                
                if (selectedValues == null)
                {
                    await OnInitPlotAsync(null);
                    return;
                }

                SetLiveGraphSpan();

                SetDateTimeMaxAndMin();

                await SetYAxisScale();

                if(Model != null)
                {
                    lock (Model.SyncRoot)
                    {
                        Model?.InvalidatePlot(true);
                    }
                }
            });
        }
    }
}
