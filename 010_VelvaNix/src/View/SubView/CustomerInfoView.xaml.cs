/*
 * Code-behind for a Grid subclass that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CustomerInfoView.xaml
    /// </summary>
    public partial class CustomerInfoView : Grid {
        public CustomerInfoView() {
            InitializeComponent();
        }
    }
}
