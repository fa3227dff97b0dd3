/*
 * Code-behind for a window defined in XAML.
 */
using VelvaNix.View.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für ModbusSettingsWindow.xaml
   /// </summary>
   public partial class ModbusSettingsWindow: ClosableWindow {
      /// <summary>
      /// CWindow.First and CloseKey.Esc are handed to the ClosableWindow base constructor before
      /// InitializeComponent runs.
      /// </summary>
      public ModbusSettingsWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }

   }
}
