/*
 * Extends the live measurement view model with Cymemex tab switching and a one-time confirmation
 * for attaching extras. If the device is in Control state on connect, the first ControlsChanged
 * event moves to tab 2 and then unsubscribes itself. Status changes also move tabs: Starting goes
 * to 2 when the selected control is not visible, and Stopped goes to 0. Each status is rebroadcast
 * under the CYMEMEX_EXTRAS token.
 */
using System;
using System.Linq;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DadexModels.Model;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.Cymemex.Dadex
{
    public class LiveMeasurementViewModel : VelvaNix.ViewModel.Dadex.LiveMeasurementViewModel
    {
        private AttachExtras _attachExtras;
        
        public LiveMeasurementViewModel()
        {
            
        }

        protected override void ConnectToContainer()
        {
            base.ConnectToContainer();
            // A fresh AttachExtras per connection resets which measure the extras are latched to.
            _attachExtras = new AttachExtras();
            if(Container.Device.DeviceState == DeviceState.Control)
            {
                SubscibeControlsChanged();
            }
        }

        private void SubscibeControlsChanged()
        {
            if (Container is LiveMeasurementContainer liveContainer)
            {
                liveContainer.MeasureProgramStrings.ControlsChanged += OnControlsChanged;
            }
        }
        
        private void UnsubscribeControlsChanged()
        {
            if (Container is LiveMeasurementContainer liveContainer)
            {
                liveContainer.MeasureProgramStrings.ControlsChanged -= OnControlsChanged;
            }
        }

        protected override void UndoSelectedIndex()
        {
            // Only tab 1 is undone through the base; on any other tab the call does nothing.
            if (SelectedIndex == 1)
                base.UndoSelectedIndex();
        }

        protected override void ShowConfirmMessage()
        {
            // Confirmation is requested only for measure IDs other than 2 that AttachExtras
            // accepts, which with the supported list means ID 1 only.
            if (((MeasurementDateContainer)Container).MeasureControl.SelectedMeasureId != 2 && _attachExtras.IsAttached(((MeasurementDateContainer)Container).MeasureControl.SelectedMeasureId))
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => MessengerInstance.Send<CommandCommunication.Interface.IMeasurementContainer>(Container, ViewModelLocator.ConfirmMeasurementToken)); 
            }
        }
        
        private void OnControlsChanged(Controls controls)
        {
            // Unsubscribing first makes the tab switch fire once per subscription.
            UnsubscribeControlsChanged();
            DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedIndex = 2);
        }

        protected override void OnMeasureStatusChanged(DadexModels.Model.Status measureStatus)
        {
            base.OnMeasureStatusChanged(measureStatus);

            if (measureStatus == DadexModels.Model.Status.Starting)
            {
                if (Container.SelectedControl.IsItemVisible != ItemVisibility.Visible)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedIndex = 2);
                }
            }
            else if (measureStatus == DadexModels.Model.Status.Stopped)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => SelectedIndex = 0);
            }

            // Sent for every status, after any tab change has been queued.
            MessengerInstance.Send(measureStatus, "CYMEMEX_EXTRAS");
        }
        
        private class AttachExtras
        {
            private int[] _supported = { 1 };
            private int _attachedToId = 0;
            /// <summary>
            /// Latches the first supported ID it is asked about: IsAttached(3) returns false and
            /// leaves 0, IsAttached(1) then latches 1 and returns true, and later calls are true
            /// only for 1.
            /// </summary>
            public bool IsAttached(int id)
            {
                if (_attachedToId == 0 && _supported.Contains(id))
                {
                    _attachedToId = id;
                }

                return _attachedToId == id;
            }
        }
    }
}
