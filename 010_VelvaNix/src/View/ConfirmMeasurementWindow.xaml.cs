/*
 * Code-behind for a window whose content is declared in XAML.
 */
using VelvaNix.View.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für ConfirmMeasurementWindow.xaml
   /// </summary>
   public partial class ConfirmMeasurementWindow: ClosableWindow {
      /// <summary>
      /// The base constructor gets CWindow.First and CloseKey.Esc and runs before the markup is
      /// loaded.
      /// </summary>
      public ConfirmMeasurementWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }
      
   }
}
