
/*
 * Window that only loads its XAML. Windows here resolves to VelvaNix.View.Windows, so the base
 * receives CWindow.First and the Esc close key.
 */
namespace VelvaNix.View.Window {
    /// <summary>
    /// Interaktionslogik für CymemexAddExtrasWindow.xaml
    /// </summary>
    public partial class CymemexAddExtrasWindow : VelvaNix.View.Windows.ClosableWindow {
        public CymemexAddExtrasWindow()
            : base(Windows.CWindow.First, Windows.CloseKey.Esc) {
            InitializeComponent();
        }
    }
}
