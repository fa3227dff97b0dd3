/*
 * Code-behind for a window defined in XAML.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.View.Windows;
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für SelectSiteWindow.xaml
   /// </summary>
   public partial class SelectSiteWindow: ClosableWindow {

      /// <summary>
      /// Unlike its sibling windows it passes CWindow.Second, along with CloseKey.Esc, to the
      /// ClosableWindow base constructor.
      /// </summary>
      public SelectSiteWindow():base(CWindow.Second, CloseKey.Esc) {
         InitializeComponent();
      }

   }
}
