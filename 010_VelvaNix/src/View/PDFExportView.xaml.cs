/*
 * Code-behind for a user control defined in XAML; the constructor loads the markup and a Loaded
 * event handler is declared alongside it.
 */
using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für PDFExportView.xaml
   /// </summary>
   public partial class PDFExportView: UserControl {
      public PDFExportView() {
         this.InitializeComponent();

      }

      private void UserControl_Loaded(object sender,RoutedEventArgs e) {
      }
   }
}
