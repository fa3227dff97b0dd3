/*
 * Code-behind for a user control whose list layout and bindings are declared entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für SelectItemListView.xaml
   /// </summary>
   public partial class SelectItemListView: UserControl {
      public SelectItemListView() {
         this.InitializeComponent();
      }
   }
}
