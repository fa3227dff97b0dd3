using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSettingsView.xaml
    /// </summary>
    public partial class MqttSettingsView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttSettingsView()
        {
            InitializeComponent();
        }
    }
}
