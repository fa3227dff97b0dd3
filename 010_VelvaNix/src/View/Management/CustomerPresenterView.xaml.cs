/*
 * Code-behind for a user control whose content is declared entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Management {
   /// <summary>
   /// Interaktionslogik für CustomerPresenterView.xaml
   /// </summary>
   public partial class CustomerPresenterView: UserControl {
      public CustomerPresenterView() {
         this.InitializeComponent();
      }
   }
}
