using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttExtraView.xaml
    /// </summary>
    public partial class MqttExtraView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttExtraView()
        {
            InitializeComponent();
        }
    }
}
