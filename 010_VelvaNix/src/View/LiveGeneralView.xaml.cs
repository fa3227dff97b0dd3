/*
 * Code-behind for a user control whose constructor only loads the XAML markup and adds no logic of
 * its own.
 */
namespace VelvaNix.View
{
    /// <summary>
    /// LiveGeneralView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveGeneralView : System.Windows.Controls.UserControl
    {
        public LiveGeneralView()
        {
            InitializeComponent();
        }
    }
}
