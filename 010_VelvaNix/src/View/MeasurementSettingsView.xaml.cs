/*
 * UserControl code-behind with no logic of its own beyond loading its XAML content in the
 * constructor.
 */
using System.Windows.Controls;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for MeasurementSettingsView.xaml
    /// </summary>
    public partial class MeasurementSettingsView : UserControl
    {
        #region C'toren

        public MeasurementSettingsView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
