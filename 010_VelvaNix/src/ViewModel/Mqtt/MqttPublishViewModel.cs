/*
 * Publishes an MQTT message over the live device's connection. Each LiveMqttDevice message stores
 * its client service, connection ID and repository and starts a fresh PublishItem for that client
 * ID. PublishCommand sends the item through that client service.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MQTTnet.Protocol;
using MqttCommunication.Devices;
using MqttCommunication.Interface;
using MqttCommunication.Publish_;
using MqttCommunication.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.ViewModel.Mqtt
{
    public class MqttPublishViewModel : ViewModelBase
    {
        private MqttClientService _mqttClientService; private int _clientId;
        private IMqttRepository _repo;
        private MqttPublishItem _publishItem;
        private RelayCommand _publishCommand;

        public MqttPublishViewModel()
        {
            MessengerInstance.Register<LiveMqttDevice>(this, device => {
                _mqttClientService = device.ClientService;
                _clientId = device.ConnectionControl.ID;
                _repo = device.Repo as IMqttRepository;
                PublishItem = new MqttPublishItem { ClientId = _clientId };
            });
        }

        /// <summary>
        /// Lists every QoS level of the MQTTnet enum for selection and is rebuilt on each read.
        /// </summary>
        public List<MQTTnet.Protocol.MqttQualityOfServiceLevel> QualityOfServiceLevels =>
            Enum.GetValues(typeof(MqttQualityOfServiceLevel))
                    .Cast<MqttQualityOfServiceLevel>().ToList();

        public MqttPublishItem PublishItem { get => _publishItem; set => Set(ref _publishItem, value); }

        /// <summary>
        /// Disabled while PublishItem or its topic is null; PublishItem stays null until a device
        /// message has set the client service.
        /// </summary>
        public RelayCommand PublishCommand => _publishCommand ?? (_publishCommand = new RelayCommand(async () => await _mqttClientService.Publish(PublishItem), () => PublishItem?.Topic != null));
    }
}
