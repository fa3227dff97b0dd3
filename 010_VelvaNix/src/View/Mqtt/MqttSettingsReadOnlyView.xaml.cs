/*
 * Code-behind for a read-only MQTT settings control; the constructor only loads the paired XAML
 * layout.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSettingsReadOnlyView.xaml
    /// </summary>
    public partial class MqttSettingsReadOnlyView : UserControl
    {
        public MqttSettingsReadOnlyView()
        {
            InitializeComponent();
        }
    }
}
