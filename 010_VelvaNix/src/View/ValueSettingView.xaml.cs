/*
 * Code-behind for a user control whose inputs and bindings are all declared in the paired XAML
 * markup.
 */
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Resources;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für ValueSettingView.xaml
   /// </summary>
   public partial class ValueSettingView: UserControl {

      public ValueSettingView() {
         InitializeComponent();
      }
   }
}
