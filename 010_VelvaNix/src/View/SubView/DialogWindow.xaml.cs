/*
 * Window that loads its XAML and then sets a new DialogWindowViewModel, built from the given
 * message and caption, as its DataContext so the markup's bindings read those values.
 */
using System.Windows.Controls;
using VelvaNix.View.Windows;
using VelvaNix.ViewModel.SubViewModel;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : ClosableWindow {
        public DialogWindow(string message, string caption)
            : base(Windows.CWindow.First, Windows.CloseKey.None) {
            InitializeComponent();

            this.DataContext = new DialogWindowViewModel(message, caption);
        }
    }
}
