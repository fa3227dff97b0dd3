/*
 * Code-behind for a user control whose constructor only loads the XAML markup, with no added
 * logic.
 */
namespace VelvaNix.View
{
    /// <summary>
    /// ModbusGeneralView.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusGeneralView : System.Windows.Controls.UserControl
    {
        public ModbusGeneralView()
        {
            InitializeComponent();
        }
    }
}
