/*
 * Settings view model for a new connection. Each ShowWindowNewMqttConnection message replaces
 * ConnectionCreator with a fresh creator built on the shared repository; ModelStatus is not reset.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Database;
using MqttCommunication;
using MqttCommunication.Devices;
using MqttCommunication.Interface;

namespace VelvaNix.ViewModel.Mqtt
{
    public class NewMqttSettingsViewModel : MqttSettingsViewModel
    {
        public NewMqttSettingsViewModel() : base()
        {
            MessengerInstance.Register<object>(this, ViewModelLocator.ShowWindowNewMqttConnection, (obj) =>
            {
                ConnectionCreator = new MqttConnectionCreatorModel(RepositoryAccess.Repo);
            });
        }

    }
}
