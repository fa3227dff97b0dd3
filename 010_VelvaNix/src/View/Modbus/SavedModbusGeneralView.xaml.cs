/*
 * A user control whose layout and bindings are all declared in XAML, and whose constructor only
 * loads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Modbus
{
    public partial class SavedModbusGeneralView : UserControl
    {
        #region Constructor and destructor area

        public SavedModbusGeneralView()
        {
            InitializeComponent();
        }
        #endregion

    }
}
