/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and adds no behaviour.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CymemexAddExtrasView.xaml
    /// </summary>
    public partial class CymemexAddExtrasView : UserControl {
        public CymemexAddExtrasView() {
            InitializeComponent();
        }
    }
}
