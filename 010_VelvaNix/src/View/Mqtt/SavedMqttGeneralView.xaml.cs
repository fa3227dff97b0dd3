using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for SavedMqttGeneralView.xaml
    /// </summary>
    public partial class SavedMqttGeneralView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public SavedMqttGeneralView()
        {
            InitializeComponent();
        }
    }
}
