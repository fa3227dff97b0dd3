/*
 * Despite the View suffix, this is a ClosableWindow built with CWindow.First and CloseKey.None;
 * the constructor passes those to the base class and then loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GalaSoft.MvvmLight.Ioc;
using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for SelectArchiveView.xaml
    /// </summary>
    public partial class SelectArchiveView : ClosableWindow
    {
        #region C'toren

        public SelectArchiveView()
            : base(CWindow.First, CloseKey.None)
        {
            InitializeComponent();

        }

        #endregion
    }
}
