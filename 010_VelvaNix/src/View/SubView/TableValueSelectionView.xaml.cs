/*
 * Code-behind for a UserControl with no logic of its own; its content is defined in XAML.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for TableValueSelectionView.xaml
    /// </summary>
    public partial class TableValueSelectionView : UserControl
    {
        public TableValueSelectionView()
        {
            InitializeComponent();
        }
    }
}
