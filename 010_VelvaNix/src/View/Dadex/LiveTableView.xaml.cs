using System.Windows.Controls;

namespace VelvaNix.View.Dadex
{
    /// <summary>
    /// Interaction logic for LiveTableView.xaml
    /// </summary>
    public partial class LiveTableView : UserControl
    {
        /// <summary>
        /// Loads the layout from the markup file.
        /// </summary>
        public LiveTableView()
        {
            InitializeComponent();
        }
    }
}
