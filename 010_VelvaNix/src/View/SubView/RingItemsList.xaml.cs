using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for RingItemsList.xaml
    /// </summary>
    public partial class RingItemsList : Grid
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; this class adds no behaviour of its own.
        /// </summary>
        public RingItemsList()
        {
            InitializeComponent();
        }
    }
}
