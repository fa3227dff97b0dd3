/*
 * Code-behind for an MQTT subscription list control; construction just loads the layout declared
 * in XAML.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSubscriptionListView.xaml
    /// </summary>
    public partial class MqttSubscriptionListView : UserControl
    {
        public MqttSubscriptionListView()
        {
            InitializeComponent();
        }
    }
}
