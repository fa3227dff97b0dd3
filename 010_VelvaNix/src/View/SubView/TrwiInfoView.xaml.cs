using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for TrwiInfoView.xaml
    /// </summary>
    public partial class TrwiInfoView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; this class adds no behaviour of its own.
        /// </summary>
        public TrwiInfoView()
        {
            InitializeComponent();
        }
    }
}
