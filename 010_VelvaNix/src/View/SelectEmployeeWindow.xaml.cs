/*
 * ClosableWindow code-behind created with CWindow.Second and CloseKey.Esc; the constructor
 * forwards both to the base class and then loads the XAML.
 */
using System.Windows.Controls;
using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for SelectEmployeeWindow.xaml
    /// </summary>
    public partial class SelectEmployeeWindow : ClosableWindow
    {
        #region C'toren

        public SelectEmployeeWindow()
            : base(CWindow.Second, CloseKey.Esc)
        {
            InitializeComponent();
        }

        #endregion
    }
}
