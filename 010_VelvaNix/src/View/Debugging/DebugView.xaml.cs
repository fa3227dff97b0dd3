using System.Windows.Controls;

namespace VelvaNix.View.Debugging
{
    /// <summary>
    /// Interaction logic for DebugView.xaml
    /// </summary>
    public partial class DebugView : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public DebugView()
        {
            InitializeComponent();
        }
    }
}
