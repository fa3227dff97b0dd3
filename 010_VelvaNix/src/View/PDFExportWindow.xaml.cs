/*
 * Code-behind for a window defined in XAML.
 */
using VelvaNix.View.Windows;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für PDFExportWindow.xaml
   /// </summary>
   public partial class PDFExportWindow: ClosableWindow {
      /// <summary>
      /// The base constructor receives CWindow.First and CloseKey.Esc before the markup is loaded.
      /// </summary>
      public PDFExportWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }
   }
}
