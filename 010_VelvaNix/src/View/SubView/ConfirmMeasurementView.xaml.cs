/*
 * Code-behind that only loads this UserControl's XAML-defined content through InitializeComponent
 * and adds no behaviour.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für ConfirmMeasurementView.xaml
    /// </summary>
    public partial class ConfirmMeasurementView : UserControl {
        public ConfirmMeasurementView() {
            InitializeComponent();
        }
    }
}
