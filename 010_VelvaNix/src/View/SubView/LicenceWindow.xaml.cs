/*
 * Window class named LicenseWindow that loads its XAML and passes the Esc close key and
 * CWindow.First to the ClosableWindow base.
 */
using VelvaNix.View.Windows;
using System.Windows;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für LicenceWindow.xaml
    /// </summary>
    public partial class LicenseWindow : ClosableWindow {
        public LicenseWindow() : base(Windows.CWindow.First, Windows.CloseKey.Esc) {
            InitializeComponent();
        }
    }
}
