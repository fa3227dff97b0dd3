/*
 * Code-behind for a user control whose constructor only loads the XAML markup, with no added
 * logic.
 */
namespace VelvaNix.View
{
    /// <summary>
    /// ModbusMeasurementView.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusMeasurementView : System.Windows.Controls.UserControl
    {
        public ModbusMeasurementView()
        {
            InitializeComponent();
        }
    }
}
