using VelvaNix.ViewModel;
using System.Windows;
using System.Windows.Controls;
using SELROVIA.DatabaseClasses.DatenbankClasses;
using VelvaNix.Source.Util;
using SELROVIA.DatabaseClasses.Interface;
using SELROVIA.DatabaseClasses;
using SELROVIA.Command.Communication;
using VelvaNix.Loader.ProtokolLists;
using VelvaNix.DataModel;
using static VelvaNix.Telegrams.ProtokollDLL;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.ViewModel.Controls;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für PDFExportView.xaml
   /// </summary>
   public partial class PDFExportView: UserControl {
      public PDFExportView() {
         // Builds the controls from PDFExportView.xaml. A Loaded event fires only later, once the
         // control is in a visual tree, so code here must not depend on layout.
         this.InitializeComponent();

      }

      private void UserControl_Loaded(object sender,RoutedEventArgs e) {
      }
   }
}
