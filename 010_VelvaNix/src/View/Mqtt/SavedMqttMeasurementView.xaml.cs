/*
 * Code-behind for a saved MQTT measurement control; construction only loads the paired XAML
 * markup.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for savedmqttmeasurementviewmodel.xaml
    /// </summary>
    public partial class SavedMqttMeasurementView : UserControl
    {
        public SavedMqttMeasurementView()
        {
            InitializeComponent();
        }
    }
}
