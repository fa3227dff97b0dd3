using System.Windows;
using System.Windows.Controls;


namespace VelvaNix.View
{
    /// <summary>
    ///     Interaction logic for PlaceholderSelectionView.xaml
    /// </summary>
    public partial class PlaceholderSelectionView
    {
        #region C'toren

        /// <summary>
        /// The Window base type comes from the XAML root element of this partial class.
        /// </summary>
        public PlaceholderSelectionView()
        {
            InitializeComponent();
        }


        #endregion
    }
}
