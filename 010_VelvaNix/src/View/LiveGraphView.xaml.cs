/*
 * Code-behind for a live plot view that hosts an OxyPlot PlotView beside a side list that can be
 * docked left or right. The constructor rebinds left mouse presses to a custom tracker manipulator
 * and ties the side list's position changes to a grid column. It also subscribes to a messenger
 * token so that a started measurement focuses the plot. Unloaded parks the plot model in
 * savedModel and drops the PlotView reference, and Loaded looks the control up again, reattaches
 * the model and redraws. Escape on the plot broadcasts a request to delete cursors, and height
 * changes rescale the marker text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using OxyPlot;
using OxyPlot.Wpf;
using PlotView = OxyPlot.Wpf.PlotView;
using SubView = VelvaNix.View.SubView;
using CommandCommunicationInterface = CommandCommunication.Interface;
namespace VelvaNix.View
{
    public partial class LiveGraphView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Holds the plot model between Unloaded and the next Loaded, while no PlotView has it
        /// attached.
        /// </summary>
        private PlotModel savedModel;

        public LiveGraphView()
        {
            this.InitializeComponent();
            // Override because you want to use your own trackmanipulator
            {
                var controller = plotView.ActualController;
                if (controller != null)
                {
                    // The plain, Shift and Control left-press bindings are all removed so that
                    // only the binding added below reacts to a left press.
                    controller.UnbindMouseDown(OxyMouseButton.Left);
                    controller.UnbindMouseDown(OxyMouseButton.Left, modifiers: OxyModifierKeys.Shift);
                    controller.UnbindMouseDown(OxyMouseButton.Left, modifiers: OxyModifierKeys.Control);
                    controller.BindMouseDown(OxyMouseButton.Left, new DelegatePlotCommand<OxyMouseDownEventArgs>(
                        (view, controller2, args) => controller2.AddMouseManipulator(view, new OxyPlotHelper.WpbTrackerManipulator(view), args)));
                }
            }

            sideList.PositionChanged += OnPositionChanged;

            // After unload plotView is null until Loaded restores it, so every later use must go
            // through ?. as Loaded and the message handler do.
            this.Unloaded += (s, e) =>
            {
                // Detaching the model lets it be attached to a PlotView again on Loaded, since
                // OxyPlot rejects a model that is still in use by another view.
                savedModel = plotView.Model;
                plotView.Model = null;
                plotView = null;
                e.Handled = true;
            };
            this.Loaded += LiveGraphView_Loaded;

            // The message payload is ignored; only the MeasurementStarted token matters.
            Messenger.Default.Register<CommandCommunicationInterface.IMeasurementContainer>(this, "MeasurementStarted", dummydata =>
            {
                plotView?.Focus();
            });
        }

        private void LiveGraphView_Loaded(object sender, RoutedEventArgs e)
        {
            if (plotView == null)
            {
                // FindName recovers the XAML-named element after Unloaded cleared the field; if
                // nothing is found, the null-safe calls below do nothing.
                plotView = FindName("plotView") as PlotView;
                if (plotView != null)
                    plotView.Model = savedModel;
            }

            // Passing true refreshes the data as well as the layout, so series that changed while
            // the view was unloaded are drawn.
            plotView?.Model?.InvalidatePlot(true);
            plotView?.InvalidatePlot(true);
            plotView?.Focus();

            e.Handled = true;
        }

        private void PlotView_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape asks listeners of the DELETE_CURSORS token to remove cursors; every key is
            // marked handled, so none bubbles up past the plot.
            if(e.Key == Key.Escape)
                Messenger.Default.Send(new object(), "DELETE_CURSORS");

            e.Handled = true;
        }

        private void OnPositionChanged(object sender, System.EventArgs args)
        {
            var valueModelsList = sender as SubView.ValueModelsList;

            // Any other position leaves the list in its current grid column.
            switch (valueModelsList.Position)
            {
                case SubView.ValueModelsList.PositionState.Left:
                    Grid.SetColumn(sideList, 0);
                    break;

                case SubView.ValueModelsList.PositionState.Right:
                    Grid.SetColumn(sideList, 2);
                    break;
            }
        }

        private void plotView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width-only changes skip the marker resize.
            if (e.HeightChanged && sender is PlotView view)
            {
                Helper.MarkerHelper.ResizeMarkerText(view.ActualModel);
            }

            e.Handled = true;
        }
    }
}
