using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttPublishView.xaml
    /// </summary>
    public partial class MqttPublishView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttPublishView()
        {
            InitializeComponent();
        }
    }
}
