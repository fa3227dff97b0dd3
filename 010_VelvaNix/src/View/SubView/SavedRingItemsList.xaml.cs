using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for SavedRingItemsList.xaml
    /// </summary>
    public partial class SavedRingItemsList : Grid
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; this class adds no behaviour of its own.
        /// </summary>
        public SavedRingItemsList()
        {
            InitializeComponent();
        }
    }
}
