/*
 * Code-behind that only loads the XAML content; no base type is named here, so it comes from the
 * XAML-generated part of this partial class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for AllDataExchangeView.xaml
    /// </summary>
    public partial class AllDataExchangeView
    {
        #region C'toren

        public AllDataExchangeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
