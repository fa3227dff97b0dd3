/*
 * Code-behind for a user control whose fields and bindings are all declared in its XAML.
 */
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für ModbusSettingsView.xaml
   /// </summary>
   public partial class ModbusSettingsView: UserControl {

      public ModbusSettingsView() {
         InitializeComponent();
      }
   }
}
