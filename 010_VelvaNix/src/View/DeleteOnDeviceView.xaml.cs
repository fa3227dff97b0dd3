using System.Windows.Controls;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for DeleteOnDeviceView.xaml
    /// </summary>
    public partial class DeleteOnDeviceView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the view has no code of its own.
        /// </summary>
        public DeleteOnDeviceView()
        {
            InitializeComponent();
        }
    }
}
