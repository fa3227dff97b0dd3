/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and adds no behaviour.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CSVImportFileView.xaml
    /// </summary>
    public partial class CSVImportFileView : UserControl {
        public CSVImportFileView() {
            InitializeComponent();
        }
    }
}
