/*
 * Signature capture on an InkCanvas. Saving renders the canvas to a 96-dpi PNG in
 * PDFHelpers.PathTempPNGs and closes the window. SignatureWasCanceled starts true and only a save
 * clears it, so after the window closes it shows whether a file was written. Unless finger input
 * is allowed, touch contacts are blocked, and a flag set on stylus-down lets the next mouse-down
 * block the promoted mouse press as well.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelvaNix.Docx2PDF;

namespace VelvaNix.View {
    /// <summary>
    ///     Interaction logic for SignaturePadWindow.xaml
    /// </summary>
    public partial class SignaturePadWindow : System.Windows.Window {
        public bool SignatureWasCanceled { get; private set; }

        /// <summary>
        /// Written on each stylus-down and read on the following mouse-down; it starts true, so
        /// mouse input before any stylus contact is accepted.
        /// </summary>
        private bool _stylusUsed = true;
        // TabletHardwareCapabilities of Touch Panel = TabletHardwareCapabilities.None so we cannot capture the TabletHardwareCapabilities.Wintab capability.
        private bool _allowFingerInput;

        public SignaturePadWindow() {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Read once here, so a later change to PDFHelpers.AllowFingerInput does not affect an
            // open window.
            _allowFingerInput = PDFHelpers.AllowFingerInput;

            SignatureWasCanceled = true;
        }

        void buttonSaveAsClick(object sender, RoutedEventArgs e)
        {
            var data = ConvertInkCanvasToByteArray();
            // The file name is fixed, so each save overwrites the previous signature in that
            // folder.
            File.WriteAllBytes(PDFHelpers.PathTempPNGs + "\\unterschrift.png", data);
            SignatureWasCanceled = false;
            Close();
        }

        byte[] ConvertInkCanvasToByteArray()
        {
            // The bounds use the canvas's current RenderSize at origin 0,0; at 96 dpi one unit is
            // one pixel, so a 400x150 canvas gives a 400x150 PNG, with any fractional size
            // truncated by the int casts.
            Rect bounds = new Rect(myInkCanvas.RenderSize);
            var dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Painting the canvas through a VisualBrush into a separate DrawingVisual renders
                // it at the origin, whatever its position in the window layout.
                dc.DrawRectangle(new VisualBrush(myInkCanvas), null, bounds);
            }
            var rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height, 96d, 96d, PixelFormats.Default);
            rtb.Render(dv);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            using (var ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        void buttonClearCanvas(object sender, RoutedEventArgs e)
        {
            // This empties the canvas but leaves SignatureWasCanceled unchanged.
            myInkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// TabletDeviceType.Touch gives "touch" after ToString and lowercasing, so only contacts
        /// from other device types, such as a pen, reach the else branch.
        /// </summary>
        private void myInkCanvas_PreviewStylusDown(object sender, StylusDownEventArgs e) {
            if (_allowFingerInput) return;

            // getting the tablet type of the stylus device
            string tabletHardwareType = e.StylusDevice.TabletDevice.Type.ToString();
            // Checking tablet type touch,
            if (tabletHardwareType.ToLower() == "touch")
            {
                // Marking the preview event handled keeps the canvas from inking this touch, and
                // the flag tells the next mouse-down to be blocked too.
                _stylusUsed = false;   //touch enabled tablet..
                e.Handled = true;  //  Don't register the stylus
            }
            //this code we are separating the stylus and touch for inkcanvas.
            else {
                _stylusUsed = true;
            }
        }

        private void myInkCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (_allowFingerInput) return;
            // WPF promotes touch input to mouse events, so without this check a touch blocked
            // above would still reach the canvas as a left-button press.
            if (!_stylusUsed) e.Handled=true;
        }
    }
}
