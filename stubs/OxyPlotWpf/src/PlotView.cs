// Stand-in for OxyPlot.Wpf (not served): the control that shows an OxyPlot.Core PlotModel. It
// attaches to the model (so model.InvalidatePlot redraws it), draws it with WPF, hands mouse and
// key input to its controller and shows the tracker text and the zoom rectangle.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView),
                new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue)));

        public static readonly DependencyProperty ControllerProperty =
            DependencyProperty.Register(nameof(Controller), typeof(IPlotController), typeof(PlotView));

        private PlotController _defaultController;
        private PlotModel _currentModel;
        private TrackerHitResult _tracker;
        private OxyRect? _zoomRectangle;

        public PlotView()
        {
            Focusable = true;
            ClipToBounds = true;
        }

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public IPlotController Controller
        {
            get => (IPlotController)GetValue(ControllerProperty);
            set => SetValue(ControllerProperty, value);
        }

        /// <summary>
        /// The attached model, kept in a field: the model calls InvalidatePlot from any thread, where
        /// the dependency property cannot be read.
        /// </summary>
        public PlotModel ActualModel => _currentModel;

        Model IView.ActualModel => _currentModel;

        public IController ActualController => Controller ?? (_defaultController ?? (_defaultController = new PlotController()));

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        public void InvalidatePlot(bool updateData = true)
        {
            var model = _currentModel;
            if (model != null)
            {
                lock (model.SyncRoot)
                {
                    ((IPlotModel)model).Update(updateData);
                }
            }

            if (Dispatcher.CheckAccess())
            {
                InvalidateVisual();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
            _tracker = trackerHitResult;
            InvalidateVisual();
        }

        public void HideTracker()
        {
            _tracker = null;
            InvalidateVisual();
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
            _zoomRectangle = rectangle;
            InvalidateVisual();
        }

        public void HideZoomRectangle()
        {
            _zoomRectangle = null;
            InvalidateVisual();
        }

        public void SetCursorType(CursorType cursorType)
        {
            // The cursors are fixed here, while the real control takes them from its PanCursor,
            // ZoomRectangleCursor, ZoomHorizontalCursor and ZoomVerticalCursor properties, whose
            // defaults are these same cursors.
            switch (cursorType)
            {
                case CursorType.Pan:
                    Cursor = Cursors.Hand;
                    break;
                case CursorType.ZoomRectangle:
                    Cursor = Cursors.SizeNWSE;
                    break;
                case CursorType.ZoomHorizontal:
                    Cursor = Cursors.SizeWE;
                    break;
                case CursorType.ZoomVertical:
                    Cursor = Cursors.SizeNS;
                    break;
                default:
                    Cursor = Cursors.Arrow;
                    break;
            }
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The background makes the whole area hit-testable for the mouse.
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));

            var model = _currentModel;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                return;
            }

            var renderContext = new DrawingContextRenderContext(drawingContext, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Render(renderContext, ClientArea);
            }

            // The zoom rectangle is drawn straight into the render pass with a fixed translucent
            // yellow fill and a black border, not through the real control's
            // ZoomRectangleTemplate.
            if (_zoomRectangle is OxyRect zoom)
            {
                drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0x00)), new Pen(Brushes.Black, 1),
                    new Rect(zoom.Left, zoom.Top, zoom.Width, zoom.Height));
            }

            // The tracker is plain TrackerHitResult.ToString text in a light-yellow box, not the
            // real control's templated TrackerControl. It sits 8 pixels right of and below the hit
            // point, pulled back to stay inside the control. For example, at X 590 in a 600-wide
            // view with 100-wide text, x is min(598, 492) = 492.
            if (_tracker != null)
            {
                var text = new FormattedText(_tracker.ToString(), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 12, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                var x = Math.Min(_tracker.Position.X + 8, Math.Max(0, ActualWidth - text.Width - 8));
                var y = Math.Min(_tracker.Position.Y + 8, Math.Max(0, ActualHeight - text.Height - 8));
                drawingContext.DrawRectangle(Brushes.LightYellow, new Pen(Brushes.Black, 1), new Rect(x - 4, y - 2, text.Width + 8, text.Height + 4));
                drawingContext.DrawText(text, new Point(x, y));
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled || _currentModel == null)
            {
                return;
            }

            Focus();
            CaptureMouse();
            e.Handled = ActualController.HandleMouseDown(this, new OxyMouseDownEventArgs
            {
                ChangedButton = ToOxyMouseButton(e.ChangedButton),
                ClickCount = e.ClickCount,
                Position = ToScreenPoint(e),
                ModifierKeys = ModifierKeys()
            });
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Handled || _currentModel == null)
            {
                return;
            }

            e.Handled = ActualController.HandleMouseMove(this, new OxyMouseEventArgs { Position = ToScreenPoint(e), ModifierKeys = ModifierKeys() });
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Handled || _currentModel == null)
            {
                return;
            }

            ReleaseMouseCapture();
            e.Handled = ActualController.HandleMouseUp(this, new OxyMouseEventArgs { Position = ToScreenPoint(e), ModifierKeys = ModifierKeys() });
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled || _currentModel == null)
            {
                return;
            }

            e.Handled = ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs { Delta = e.Delta, Position = ToScreenPoint(e), ModifierKeys = ModifierKeys() });
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || _currentModel == null)
            {
                return;
            }

            e.Handled = ActualController.HandleKeyDown(this, new OxyKeyEventArgs { Key = ToOxyKey(e.Key), ModifierKeys = ModifierKeys() });
        }

        private void OnModelChanged(PlotModel oldModel)
        {
            if (oldModel != null)
            {
                ((IPlotModel)oldModel).AttachPlotView(null);
            }

            _currentModel = Model;
            if (_currentModel != null)
            {
                ((IPlotModel)_currentModel).AttachPlotView(this);
            }

            InvalidatePlot();
        }

        private ScreenPoint ToScreenPoint(MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            return new ScreenPoint(point.X, point.Y);
        }

        private static OxyMouseButton ToOxyMouseButton(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return OxyMouseButton.Left;
                case MouseButton.Middle: return OxyMouseButton.Middle;
                case MouseButton.Right: return OxyMouseButton.Right;
                case MouseButton.XButton1: return OxyMouseButton.XButton1;
                case MouseButton.XButton2: return OxyMouseButton.XButton2;
                default: return OxyMouseButton.None;
            }
        }

        private static OxyModifierKeys ModifierKeys()
        {
            var keys = OxyModifierKeys.None;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0) keys |= OxyModifierKeys.Shift;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0) keys |= OxyModifierKeys.Control;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) != 0) keys |= OxyModifierKeys.Alt;
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Windows) != 0) keys |= OxyModifierKeys.Windows;
            return keys;
        }

        /// <summary>
        /// WPF and OxyPlot name letters, digits, number pad, arithmetic, arrow and function keys alike.
        /// </summary>
        private static OxyKey ToOxyKey(Key key)
        {
            switch (key)
            {
                case Key.Return: return OxyKey.Enter;
                case Key.Back: return OxyKey.Backspace;
                case Key.Prior: return OxyKey.PageUp;
                case Key.Next: return OxyKey.PageDown;
                default: return Enum.TryParse(key.ToString(), out OxyKey oxyKey) ? oxyKey : OxyKey.Unknown;
            }
        }
    }
}
