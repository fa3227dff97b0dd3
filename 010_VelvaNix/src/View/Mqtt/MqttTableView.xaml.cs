using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttTableView.xaml
    /// </summary>
    public partial class MqttTableView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttTableView()
        {
            InitializeComponent();
        }
    }
}
