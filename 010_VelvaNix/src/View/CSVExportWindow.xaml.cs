using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.Win32;
using SELROVIA.Command.Communication;
using SELROVIA.DatabaseClasses;
using SELROVIA.DatabaseClasses.DatenbankClasses;
using SELROVIA.DatabaseClasses.Interface;
using VelvaNix.DataModel;
using VelvaNix.DataModel.EventHandling;
using VelvaNix.Source.Util;
using VelvaNix.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using static VelvaNix.Telegrams.ProtokollDLL;
using VelvaNix.View.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für CSVExportWindow.xaml
   /// </summary>
   public partial class CSVExportWindow: ClosableWindow {
      /// <summary>
      /// The ClosableWindow constructor gets CWindow.First and CloseKey.Esc and finishes before
      /// this body runs. The markup therefore loads into a window whose base settings are already
      /// in place.
      /// </summary>
      public CSVExportWindow():base(CWindow.First, CloseKey.Esc) {
         InitializeComponent();
      }
   }
}
