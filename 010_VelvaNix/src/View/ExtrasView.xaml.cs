/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
namespace VelvaNix.View
{
    public partial class ExtrasView : System.Windows.Controls.UserControl
    {
        public ExtrasView() => InitializeComponent();
    }
}
