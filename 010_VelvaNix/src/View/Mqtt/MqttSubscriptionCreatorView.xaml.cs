/*
 * Code-behind for a control that creates MQTT subscriptions; its constructor only builds the
 * elements declared in XAML.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSubscriptionCreatorView.xaml
    /// </summary>
    public partial class MqttSubscriptionCreatorView : UserControl
    {
        public MqttSubscriptionCreatorView()
        {
            InitializeComponent();
        }
    }
}
