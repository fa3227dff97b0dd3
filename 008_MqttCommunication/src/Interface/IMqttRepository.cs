using DatabaseClasses;
using MqttCommunication.Subscription;
using System.Collections.Generic;

namespace MqttCommunication.Interface
{
    /// <summary>
    /// Storage of the MQTT connections (MqttConnectionControlModel rows) and of their
    /// subscriptions; the program's repository implements it.
    /// </summary>
    public interface IMqttRepository : IBaseRepository
    {
        /// <summary>
        /// The subscriptions stored for the connection with this ID (MqttSubscriptionItem.ClientId).
        /// </summary>
        IEnumerable<MqttSubscriptionItem> GetSubscriptionsByID(int id);

        bool SaveSubscription(MqttSubscriptionItem subscriptionItem);

        bool DeleteSubscription(MqttSubscriptionItem subscriptionItem);
    }
}
