// Stand-in for OxyPlot.Wpf (not served): exports an OxyPlot.Core plot model to a PNG stream,
// drawn with WPF (call it on the UI thread, as the real exporter needs).
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    public class PngExporter : IExporter
    {
        public int Width { get; set; } = 600;

        public int Height { get; set; } = 400;

        public double Resolution { get; set; } = 96;

        public OxyColor Background { get; set; } = OxyColors.White;

        public void Export(IPlotModel model, Stream stream)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(ExportToBitmap(model)));
            encoder.Save(stream);
        }

        public BitmapSource ExportToBitmap(IPlotModel model)
        {
            var visual = new DrawingVisual();
            using (var drawingContext = visual.RenderOpen())
            {
                if (Background.IsVisible())
                {
                    drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(Background.A, Background.R, Background.G, Background.B)), null,
                        new Rect(0, 0, Width, Height));
                }

                model.Update(true);
                model.Render(new DrawingContextRenderContext(drawingContext, 1d), new OxyRect(0, 0, Width, Height));
            }

            var scale = Resolution / 96d;
            var bitmap = new RenderTargetBitmap((int)(Width * scale), (int)(Height * scale), Resolution, Resolution, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
