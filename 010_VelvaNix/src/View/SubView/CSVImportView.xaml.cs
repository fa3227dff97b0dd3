/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and has no other logic.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CSVImportView.xaml
    /// </summary>
    public partial class CSVImportView : UserControl {
        public CSVImportView() {
            InitializeComponent();
        }
    }
}
