using System.Windows.Controls;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for SiteListView.xaml
    /// </summary>
    public partial class SiteListView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the rest of the list is defined in markup.
        /// </summary>
        public SiteListView()
        {
            InitializeComponent();
        }     
    }
}
