/*
 * UserControl code-behind whose constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View
{
    public partial class ModbusMultiSettingsView : UserControl
    {
        public ModbusMultiSettingsView()
        {
            this.InitializeComponent();
        }
    }
}
