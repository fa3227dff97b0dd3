using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for SelectedImageWindow.xaml: shows the selected photo of a measurement,
    /// opened by MainWindow on a SelectedImageMessage.
    /// </summary>
    public partial class SelectedImageWindow : ClosableWindow
    {
        /// <summary>
        /// Esc closes it; CWindow.Second, as it opens above the first-level windows.
        /// </summary>
        public SelectedImageWindow()
            : base(CWindow.Second, CloseKey.Esc)
        {
            InitializeComponent();
        }
    }
}
