/*
 * Hosts an OxyPlot PlotView and a side list, and wires up their behaviour. The constructor
 * replaces the plot's left-press handling with a tracker manipulator, moves the side list between
 * grid columns when it reports a new position, and hooks load, unload and messenger events.
 * Unloading drops the plot model and the plotView reference. Loading looks the element up again,
 * rebinds its Model, redraws the plot and focuses it. Escape on the plot broadcasts
 * DELETE_CURSORS, and height changes rescale the marker text.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Command;
using VelvaNix.Helper;
using VelvaNix.OxyPlotHelper;
using System.Windows;
using System.Windows.Input;
using CommandCommunication.Interface;
using VelvaNix.ViewModel;
using System.Windows.Controls;
using OxyPlot.Wpf;
using OxyPlot;

namespace VelvaNix.View.SubView {
    /// <summary>
    /// Interaktionslogik für LiveGraphView.xaml
    /// </summary>
    public partial class LiveGraphView : UserControl {

        public LiveGraphView() {
            InitializeComponent();

            var controller = plotView.ActualController;
            // ActualController can be null, and in that case the default mouse bindings stay in
            // place.
            if(null != controller) {
                // fix error occured with two finger touch device hardware (smart phones, tablets)
                controller.UnbindMouseDown(OxyMouseButton.Left);
                controller.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Shift);
                controller.UnbindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Alt);
                // add our trackerManipulator
                controller.BindMouseDown(OxyMouseButton.Left, new DelegatePlotCommand<OxyMouseDownEventArgs>(
                        (view, controller2, args) => controller2.AddMouseManipulator(view, new WpbTrackerManipulator(view), args)));
            }

            sideList.PositionChanged += OnPositionChanged;

            // After unloading, plotView is null until Loaded restores it, which is why the Loaded
            // and message handlers use null-conditional calls.
            Unloaded += (s, e) => {
                // free resources
                if(plotView != null) {
                    plotView.Model = null;
                }
                plotView = null;
                e.Handled = true;
            };

            Loaded += LiveGraphView_Loaded;

            // Only messages sent with the MeasurementStarted token reach this handler, and it
            // ignores the payload and just moves focus to the plot.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<IMeasurementContainer>(this, "MeasurementStarted", (dummydata) => {
                plotView?.Focus();
            });
        }

        private void LiveGraphView_Loaded(object sender, RoutedEventArgs e) {
            if(plotView == null) {
                // Unloaded assigned Model directly, so the binding to the DataContext's Model path
                // is set again here.
                plotView = FindName("plotView") as PlotView;
                plotView?.SetBinding(PlotView.ModelProperty, "Model");
            }
            plotView?.Model?.InvalidatePlot(true);
            plotView?.InvalidatePlot(true);
            plotView?.Focus();
            e.Handled = true;
        }

        private void PlotView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if(e.Key == System.Windows.Input.Key.Escape) {
                Messenger.Default.Send(new object(), "DELETE_CURSORS");
            }
            // Every key, not only Escape, is marked handled, so no key event routes on past the
            // plot.
            e.Handled = true;
        }



        // MOVE VALUE MODEL LIST TO LEFT AND OTHERWAY
        private void OnPositionChanged(object sender, System.EventArgs args) {
            ValueModelsList vml = sender as ValueModelsList;
            // Any other position leaves the column unchanged. Column 1 is never used, for example
            // Right places the list in column 2.
            switch(vml.Position) {
                case ValueModelsList.PositionState.Left:
                    Grid.SetColumn(sideList, 0);
                    break;
                case ValueModelsList.PositionState.Right:
                    Grid.SetColumn(sideList, 2);
                    break;
                default:
                    break;
            }
        }

        private void plotView_SizeChanged(object sender, SizeChangedEventArgs e) {
            // A change to the width alone skips the marker text rescale.
            if(e.HeightChanged) {
                PlotView pv = (sender as PlotView);
                if(pv != null) {
                    MarkerHelper.ResizeMarkerText(pv.ActualModel);
                }
            }
            e.Handled = true;
        }
    }
}
