/*
 * ClosableWindow code-behind that passes CWindow.First and CloseKey.Esc to the base constructor,
 * then loads its XAML; it has no other logic.
 */
using VelvaNix.View.Windows;

namespace VelvaNix.View
{
    /// <summary>
    ///     Interaction logic for MqttSettingsWindow.xaml
    /// </summary>
    public partial class MqttSettingsWindow : ClosableWindow
    {
        #region C'toren

        public MqttSettingsWindow()
            : base(CWindow.First, CloseKey.Esc)
        {
            InitializeComponent();
        }

        #endregion
    }
}
