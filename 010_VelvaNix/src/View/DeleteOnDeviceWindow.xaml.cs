/*
 * Code-behind for a ClosableWindow created with CWindow.First and CloseKey.Esc, which it passes to
 * the base constructor before loading its XAML.
 */
using Microsoft.Win32;
using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    ///     Interaction logic for DeleteOnDeviceWindow.xaml
    /// </summary>
    public partial class DeleteOnDeviceWindow : ClosableWindow
    {
        #region C'toren

        public DeleteOnDeviceWindow()
            : base(CWindow.First, CloseKey.Esc)
        {
            InitializeComponent();
        }

        #endregion
    }
}
