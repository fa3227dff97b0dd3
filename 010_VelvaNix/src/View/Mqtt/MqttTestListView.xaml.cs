using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttTestListView.xaml
    /// </summary>
    public partial class MqttTestListView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttTestListView()
        {
            InitializeComponent();
        }
    }
}
