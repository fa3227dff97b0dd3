/*
 * Code-behind for a Grid subclass that only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für CommentView.xaml
    /// </summary>
    public partial class CommentView : Grid {
        public CommentView() {
            InitializeComponent();
        }
    }
}
