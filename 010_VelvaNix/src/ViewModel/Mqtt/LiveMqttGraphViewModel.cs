/*
 * Shows the live MQTT graph, using the init and update tokens passed to the base class. It resets
 * the plotted model when a different live device arrives while selected values and a model already
 * exist.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using Resources = VelvaNix.Properties.Resources;

namespace VelvaNix.ViewModel.Mqtt
{
    public class LiveMqttGraphViewModel : ListeningGraphViewModel
    {
        public LiveMqttGraphViewModel() : base("InitMqttLiveSelectedValuesGraph", "UpdateMqttLiveSelectedValuesGraph")
        {
            MessengerInstance.Register<MqttCommunication.Devices.LiveMqttDevice>(this, device => {
                if (SelectedValues != null && Model != null)
                {
                    if (SelectedValues.Container != device) ResetModel();
                }
            });
        }
    }
}
