/*
 * Graph for saved MQTT measurements, built on ListeningGraphViewModel with the saved-graph init
 * and update tokens. A SavedMqttDevice message on this instance's token resets the model and asks
 * the device to rebuild its selected values, but only when it is a different device and both
 * selected values and a model exist.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MqttCommunication.Devices;

namespace VelvaNix.ViewModel.Mqtt
{
    public class SavedMqttGraphViewModel : ListeningGraphViewModel
    {
        public SavedMqttGraphViewModel(string messageToken) :
            base("InitMqttSavedSelectedValuesGraph", "UpdateMqttSavedSelectedValuesGraph")
        {
            MessageToken = messageToken;

            MessengerInstance.Register<SavedMqttDevice>(this, MessageToken, device =>
            {
                if (SelectedValues != null && Model != null)
                {
                    // Reference comparison means sending the device that is already shown does
                    // nothing. A null device resets the model without a rebuild.
                    if (!ReferenceEquals(SelectedValues.Container, device))
                    {
                        ResetModel();

                        device?.MakeSelectedValues();
                    }
                }
            });
        }

        protected override bool UseMaxTimeInterval => false;

        public string MessageToken { get; }
    }
}
