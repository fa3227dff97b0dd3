using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttGeneralView.xaml
    /// </summary>
    public partial class MqttGeneralView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttGeneralView()
        {
            InitializeComponent();
        }
    }
}
