/*
 * Code-behind for a user control whose content and bindings come entirely from its XAML.
 */
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für DeviceInfoView.xaml
   /// </summary>
   public partial class DeviceInfoView: UserControl {
      public DeviceInfoView() {
         this.InitializeComponent();
      }
   }
}
