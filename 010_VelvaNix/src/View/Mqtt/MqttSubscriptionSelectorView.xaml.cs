/*
 * Code-behind for an MQTT subscription selector control; the constructor does nothing beyond
 * loading its XAML-declared elements.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSubscriptionSelectorView.xaml
    /// </summary>
    public partial class MqttSubscriptionSelectorView : UserControl
    {
        public MqttSubscriptionSelectorView()
        {
            InitializeComponent();
        }
    }
}
