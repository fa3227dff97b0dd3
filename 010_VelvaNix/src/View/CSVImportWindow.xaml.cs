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
using CommonServiceLocator;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für CSVImportWindow.xaml
   /// </summary>
   public partial class CSVImportWindow:ClosableWindow {
      /// <summary>
      /// The ClosableWindow base constructor receives CWindow.First and CloseKey.Esc and finishes
      /// before InitializeComponent loads the markup.
      /// </summary>
      public CSVImportWindow():base(CWindow.First,CloseKey.Esc) {
         InitializeComponent();
      }
   }
}
