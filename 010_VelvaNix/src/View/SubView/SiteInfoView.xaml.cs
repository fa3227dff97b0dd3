using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for SiteInfoView.xaml
    /// </summary>
    public partial class SiteInfoView : Grid
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; this class adds no behaviour of its own.
        /// </summary>
        public SiteInfoView()
        {
            InitializeComponent();
        }
    }
}
