/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and has no other logic.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für SavedTableView.xaml
    /// </summary>
    public partial class SavedTableView : UserControl {
        public SavedTableView() {
            InitializeComponent();
        }
    }
}
