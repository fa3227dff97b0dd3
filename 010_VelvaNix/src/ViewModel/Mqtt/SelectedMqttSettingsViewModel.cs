/*
 * Settings view model for an existing connection. Each LiveMqttDevice message wraps the device's
 * ConnectionControl in a new creator and switches to Show, so editing waits for
 * EditMqttSettingsCommand.
 */
using GalaSoft.MvvmLight.Messaging;
using MqttCommunication;
using MqttCommunication.Devices;

namespace VelvaNix.ViewModel.Mqtt
{
    public class SelectedMqttSettingsViewModel : MqttSettingsViewModel
    {
        public SelectedMqttSettingsViewModel() : base()
        {
            MessengerInstance.Register<LiveMqttDevice>(this, device =>
            {
                ConnectionCreator = new MqttConnectionCreatorModel(device.ConnectionControl);
                ModelStatus = MqttConnectionModelStatus.Show;
            });
        }
    }
}
