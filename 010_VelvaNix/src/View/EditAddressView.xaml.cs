/*
 * Code-behind for a user control whose layout and bindings are all declared in its XAML.
 */
using VelvaNix.Model;
using System.Windows;
using System.Windows.Controls;
using VelvaNix.ViewModel;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für EditAddressView.xaml
   /// </summary>
   public partial class EditAddressView: UserControl {
      public EditAddressView() {
         this.InitializeComponent();
      }

   }
}
