/*
 * Code-behind for a ClosableWindow created with CWindow.Second and CloseKey.None; it only forwards
 * those to the base class and loads its XAML.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for AddCommentWindow.xaml
    /// </summary>
    public partial class AddCommentWindow : ClosableWindow
    {
        #region C'toren

        public AddCommentWindow()
            : base(CWindow.Second, CloseKey.None)
        {
            InitializeComponent();


        }

        #endregion

    }
}
