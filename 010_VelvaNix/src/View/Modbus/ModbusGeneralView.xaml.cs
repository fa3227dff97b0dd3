/*
 * A user control with no code logic, whose constructor just loads the visual content declared in
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Modbus
{
    public partial class ModbusGeneralView : UserControl
    {

        #region Constructor and destructor area

        public ModbusGeneralView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
