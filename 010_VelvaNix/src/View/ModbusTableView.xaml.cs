/*
 * Code-behind for a user control whose constructor only loads the XAML markup, with no added
 * logic.
 */
using System.Windows.Controls;

namespace VelvaNix.View
{
    /// <summary>
    /// ModbusTableView.xaml 的交互逻辑
    /// </summary>
    public partial class ModbusTableView : UserControl
    {
        public ModbusTableView()
        {
            InitializeComponent();
        }
    }
}
