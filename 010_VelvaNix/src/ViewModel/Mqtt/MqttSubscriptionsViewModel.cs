/*
 * Manages the topic subscriptions of the most recent LiveMqttDevice received over the messenger.
 * From that device it keeps the client service, client id and repository, and fills Subscriptions
 * on the UI thread. SubscribtionStatus switches between List and Subscribe, and each command is
 * enabled only in one of them. SubscribeCommand adds a blank item and enters Subscribe. OK
 * validates it, subscribes through the service and saves it. Cancel drops an invalid item and
 * returns to List. Unsubscribe and refresh act on listed items.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using MqttCommunication.Devices;
using MqttCommunication.Interface;
using MqttCommunication.Service;
using MqttCommunication.Subscription;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelvaNix.ViewModel.Mqtt
{
    public class MqttSubscriptionsViewModel : ViewModelBase
    {
        #region Fields
        private MqttClientService _mqttClientService;
        private int _clientId;
        private IMqttRepository _repo;

        private SubscribtionStatus _subscribtionStatus;
        private MqttSubscriptionItem _selectedSubscription;

        private RelayCommand _okCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _subscribeCommand;
        private RelayCommand<MqttSubscriptionItem> _unsubscribeCommand;
        private RelayCommand<MqttSubscriptionItem> _refreshSubscriptionCommand;
        #endregion

        #region Properties
        /// <summary>
        /// The list is created once and refilled in place, so bindings keep the same collection.
        /// </summary>
        public ObservableCollection<MqttSubscriptionItem> Subscriptions { get; private set; } = new ObservableCollection<MqttSubscriptionItem>();
        #endregion

        public MqttSubscriptionsViewModel()
        {
            // Each device message replaces the service, id and repository that every command uses.
            // Until the first message arrives, they are null.
            MessengerInstance.Register<LiveMqttDevice>(this, (device) =>
           {
               _mqttClientService = device.ClientService;
               _clientId = device.ConnectionControl.ID;
               // The as-cast yields null when the device's repository is not an IMqttRepository.
               _repo = device.Repo as IMqttRepository;

               DispatcherHelper.CheckBeginInvokeOnUI(() => ShowSubscriptions(device.Subscriptions));
           });
        }
        #region Properties
        public SubscribtionStatus SubscribtionStatus
        {
            get { return _subscribtionStatus; }
            set { Set(ref _subscribtionStatus, value); }
        }
        public MqttSubscriptionItem SelectedSubscription
        {
            get { return _selectedSubscription; }
            set { Set(ref _selectedSubscription, value); }
        }
        #endregion

        #region Private Methods
        private void ShowSubscriptions(IEnumerable<MqttSubscriptionItem> subscriptions)
        {
            // ObservableCollection keeps reference equality, so this skips only when the very same
            // collection instance is passed in.
            if (Subscriptions.Equals(subscriptions))
                return;

            Subscriptions.Clear();

            // An empty sequence leaves the list cleared.
            if (subscriptions.Any())
            {
                foreach (var item in subscriptions)
                    Subscriptions.Add(item);
            }
        }
        #endregion

        #region Commands
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand
                    ?? (_okCommand = new RelayCommand(async () =>
                    {
                        // CanExecute guarantees a selection. An invalid item is neither subscribed
                        // nor saved, and the view stays in Subscribe.
                        if (SelectedSubscription.Validate())
                        {
                            var result = await _mqttClientService.Subscribe(SelectedSubscription);
                            // The subscription counts as accepted only when the result carries at
                            // least one item. Only then is it saved, and only a successful save
                            // leaves Subscribe.
                            if (result.Items != null && result.Items.Count > 0)
                            {
                                bool success = _repo.SaveSubscription(SelectedSubscription);
                                if (success)
                                    CancelCommand?.Execute(null);
                            }
                        }
                    }, () => SubscribtionStatus == SubscribtionStatus.Subscribe && SelectedSubscription != null));
            }
        }
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(() =>
                    {
                        // Removes an invalid selected item, typically the blank one
                        // SubscribeCommand added. A valid item stays listed even when it was not
                        // saved.
                        if (SelectedSubscription != null && !SelectedSubscription.Validate())
                            Subscriptions.Remove(SelectedSubscription);

                        SubscribtionStatus = SubscribtionStatus.List;
                    }, () => SubscribtionStatus == SubscribtionStatus.Subscribe));
            }
        }
        public RelayCommand SubscribeCommand
        {
            get
            {
                return _subscribeCommand
                    ?? (_subscribeCommand = new RelayCommand(async () =>
                    {
                        // The blank item is added and selected on the UI thread before the status
                        // changes, so OK becomes enabled with a selection already in place.
                        await DispatcherHelper.RunAsync(() =>
                        {
                            // The new item carries the client id from the last device message.
                            var item = new MqttSubscriptionItem { ClientId = _clientId };
                            Subscriptions.Add(item);
                            SelectedSubscription = item;
                        });

                        SubscribtionStatus = SubscribtionStatus.Subscribe;
                    }, () => SubscribtionStatus == SubscribtionStatus.List));
            }
        }
        public RelayCommand<MqttSubscriptionItem> UnsubscribeCommand
        {
            get
            {
                return _unsubscribeCommand
                    ?? (_unsubscribeCommand = new RelayCommand<MqttSubscriptionItem>(async (item) =>
                    {
                        await DispatcherHelper.RunAsync(() =>
                        {
                            // The topic is unsubscribed first. The item leaves the list only if
                            // the repository delete succeeds.
                            _mqttClientService.Unsubscribe(item.Topic);

                            bool success = _repo.DeleteSubscription(item);
                            if (success)
                                Subscriptions.Remove(item);
                        });
                    }, (item) => SubscribtionStatus == SubscribtionStatus.List));
            }
        }
        public RelayCommand<MqttSubscriptionItem> RefreshSubscriptionCommand
        {
            get
            {
                return _refreshSubscriptionCommand
                    ?? (_refreshSubscriptionCommand = new RelayCommand<MqttSubscriptionItem>(async (item) =>
                    {
                        // Re-subscribes a valid listed item through the service. The list and the
                        // repository are left unchanged.
                        if (item.Validate())
                        {
                            var result = await _mqttClientService.Subscribe(item);
                            if (result.Items != null && result.Items.Count > 0)
                            {

                            }
                        }
                    }, (item) => SubscribtionStatus == SubscribtionStatus.List));
            }
        }
        #endregion
    }
}
