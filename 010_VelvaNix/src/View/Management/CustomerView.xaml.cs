/*
 * Code-behind for a user control whose layout and bindings live in the paired XAML; the
 * constructor only loads that markup.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace VelvaNix.View.Management {
   /// <summary>
   /// Interaktionslogik für CustomerView.xaml
   /// </summary>
   public partial class CustomerView: UserControl {
      public CustomerView() {
         InitializeComponent();
      }
   }
}
