/*
 * Code-behind for a user control whose constructor only loads the XAML markup, with no added
 * logic.
 */
namespace VelvaNix.View
{
    /// <summary>
    /// MeasurementListView.xaml 的交互逻辑
    /// </summary>
    public partial class MeasurementListView : System.Windows.Controls.UserControl
    {
        public MeasurementListView()
        {
            InitializeComponent();
        }
    }
}
