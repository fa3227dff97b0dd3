/*
 * Code-behind for a user control whose layout and data bindings are declared in the paired XAML;
 * the constructor only loads that markup through the generated InitializeComponent.
 */
using VelvaNix.ViewModel;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using VelvaNix.Model;
using Point = System.Windows.Point;
using System.Windows;
using OxyPlot.Wpf;
using System.Windows.Controls;
using Microsoft.Win32;

namespace VelvaNix.View {
   /// <summary>
   /// Interaktionslogik für AllSavedMeasurementView.xaml
   /// </summary>
   public partial class AllSavedMeasurementView:UserControl {
      public AllSavedMeasurementView() {
         this.InitializeComponent();
      }
   }
}
