/*
 * Code-behind for a list user control defined in XAML that also swallows right mouse presses.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace VelvaNix.View {

   /// <summary>
   /// Interaktionslogik für DeviceListView.xaml
   /// </summary>
   public partial class DeviceListView: UserControl {

      public DeviceListView() {
         this.InitializeComponent();
      }

      /// <summary>
      /// Marking the right-button press handled stops it routing further up the element tree, so
      /// handlers that skip handled events never see it.
      /// </summary>
      private void ListBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e) { e.Handled = true; }
   }
}
