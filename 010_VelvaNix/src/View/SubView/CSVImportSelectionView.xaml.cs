/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and adds no behaviour.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CSVImportSelectionView.xaml
    /// </summary>
    public partial class CSVImportSelectionView : UserControl {
        public CSVImportSelectionView() {
            InitializeComponent();
        }
    }
}
