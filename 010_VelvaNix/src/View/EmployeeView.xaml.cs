/*
 * Code-behind for a user control whose whole layout and data bindings are declared in the paired
 * XAML.
 */
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für EmployeeView.xaml
   /// </summary>
   public partial class EmployeeView: UserControl {

      public EmployeeView() {
         InitializeComponent();
      }

   }
}
