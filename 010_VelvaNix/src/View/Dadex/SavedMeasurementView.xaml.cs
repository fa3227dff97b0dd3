/*
 * A user control with no code logic, whose constructor just loads the visual content declared in
 * XAML.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Dadex
{
    public partial class SavedMeasurementView : UserControl
    {
        #region Constructor and destructor area

        public SavedMeasurementView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
