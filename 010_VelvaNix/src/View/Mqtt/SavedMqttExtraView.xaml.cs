using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for SavedMqttExtraView.xaml
    /// </summary>
    public partial class SavedMqttExtraView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public SavedMqttExtraView()
        {
            InitializeComponent();
        }
    }
}
