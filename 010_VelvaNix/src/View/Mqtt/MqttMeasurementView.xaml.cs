using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttMeasurementView.xaml
    /// </summary>
    public partial class MqttMeasurementView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public MqttMeasurementView()
        {
            InitializeComponent();
        }
    }
}
