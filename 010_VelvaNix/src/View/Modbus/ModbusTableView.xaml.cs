using System.Windows.Controls;

namespace VelvaNix.View.Modbus
{
    /// <summary>
    /// Interaction logic for ModbusTableView.xaml
    /// </summary>
    public partial class ModbusTableView : UserControl
    {
        /// <summary>
        /// Loads the layout from the markup file.
        /// </summary>
        public ModbusTableView()
        {
            InitializeComponent();
        }
    }
}
