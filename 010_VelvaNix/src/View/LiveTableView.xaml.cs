/*
 * Code-behind for a user control that only loads its XAML layout.
 */
namespace VelvaNix.View
{
    /// <summary>
    /// LiveTableView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveTableView : System.Windows.Controls.UserControl
    {
        public LiveTableView()
        {
            InitializeComponent();
        }
    }
}
