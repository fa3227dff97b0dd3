/*
 * A user control with no code logic, whose constructor only loads the visual content declared in
 * XAML.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Modbus
{
    public partial class SavedModbusMeasurementView : UserControl
    {
        #region Constructor and destructor area

        public SavedModbusMeasurementView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
