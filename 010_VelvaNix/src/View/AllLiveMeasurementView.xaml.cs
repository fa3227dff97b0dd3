using System.Windows.Controls;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for AllLiveMeasurementView.xaml
    /// </summary>
    public partial class AllLiveMeasurementView
    {
        #region C'toren

        /// <summary>
        /// The UserControl base type comes from the XAML root element of this partial class.
        /// </summary>
        public AllLiveMeasurementView()
        {
            InitializeComponent();

 
        }

        #endregion
    }
}
