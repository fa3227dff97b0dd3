/*
 * Code-behind for a Grid subclass that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für EmployeeInfoView.xaml
    /// </summary>
    public partial class EmployeeInfoView : Grid {
        public EmployeeInfoView() {
            InitializeComponent();
        }
    }
}
