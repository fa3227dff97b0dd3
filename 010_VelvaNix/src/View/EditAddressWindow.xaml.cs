/*
 * Code-behind for a window defined in XAML.
 */
using VelvaNix.View.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für EditAddressWindow.xaml
   /// </summary>
   public partial class EditAddressWindow:ClosableWindow {

      /// <summary>
      /// CWindow.First and CloseKey.Esc go to the ClosableWindow base constructor before
      /// InitializeComponent runs.
      /// </summary>
      public EditAddressWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }

   }
}
