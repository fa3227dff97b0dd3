/*
 * Code-behind for a user control whose content and bindings are declared entirely in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using VelvaNix.ViewModel;

namespace VelvaNix.View.Management {
   /// <summary>
   /// Interaktionslogik für CustomerAddressView.xaml
   /// </summary>
   public partial class CustomerAddressView: UserControl {
      public CustomerAddressView() {
         this.InitializeComponent();
      }
   }
}
