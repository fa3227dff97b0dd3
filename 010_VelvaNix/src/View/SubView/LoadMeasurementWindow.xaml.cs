/*
 * Window that only loads its XAML and passes CWindow.First and the None close key to the
 * ClosableWindow base.
 */
using VelvaNix.View.Windows;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für LoadMeasurementWindow.xaml
    /// </summary>
    public partial class LoadMeasurementWindow : ClosableWindow {
        public LoadMeasurementWindow()
            : base(Windows.CWindow.First, Windows.CloseKey.None) {
            InitializeComponent();
        }
    }
}
