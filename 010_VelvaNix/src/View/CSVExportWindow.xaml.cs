/*
 * Code-behind for a window whose content is declared in the paired XAML.
 */
using Microsoft.Win32;
using VelvaNix.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelvaNix.View.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für CSVExportWindow.xaml
   /// </summary>
   public partial class CSVExportWindow: ClosableWindow {
      /// <summary>
      /// The ClosableWindow base constructor receives CWindow.First and CloseKey.Esc and runs
      /// before InitializeComponent builds the markup's elements.
      /// </summary>
      public CSVExportWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }
   }
}
