// Stand-in for OxyPlot.Wpf (not served): draws what an OxyPlot.Core plot model renders onto a WPF
// DrawingContext. Used by PlotView (screen) and PngExporter (file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace OxyPlot.Wpf
{
    internal class DrawingContextRenderContext : RenderContextBase
    {
        private const string DefaultFont = "Segoe UI";
        private readonly DrawingContext _dc;
        private readonly double _pixelsPerDip;
        private int _clipCount;

        public DrawingContextRenderContext(DrawingContext dc, double pixelsPerDip)
        {
            _dc = dc;
            _pixelsPerDip = pixelsPerDip;
            RendersToScreen = true;
        }

        public override int ClipCount => _clipCount;

        /// <summary>
        /// edgeRenderingMode is ignored here and in DrawPolygon, so edges get whatever edge mode
        /// the WPF visual has. OxyPlot.Wpf's own render contexts use this argument to switch
        /// between anti-aliased and aliased edges.
        /// </summary>
        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
            {
                return;
            }

            _dc.DrawGeometry(null, CreatePen(stroke, thickness, dashArray, lineJoin), CreateGeometry(points, false));
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2)
            {
                return;
            }

            var brush = fill.IsVisible() ? CreateBrush(fill) : null;
            var pen = stroke.IsVisible() && thickness > 0 ? CreatePen(stroke, thickness, dashArray, lineJoin) : null;
            if (brush != null || pen != null)
            {
                _dc.DrawGeometry(brush, pen, CreateGeometry(points, true));
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
            {
                return;
            }

            var formattedText = CreateText(text, fontFamily, fontSize, fontWeight, CreateBrush(fill));
            if (maxSize.HasValue && maxSize.Value.Width > 0 && maxSize.Value.Height > 0)
            {
                formattedText.MaxTextWidth = maxSize.Value.Width;
                formattedText.MaxTextHeight = maxSize.Value.Height;
            }

            var dx = halign == HorizontalAlignment.Center ? -formattedText.Width / 2 : halign == HorizontalAlignment.Right ? -formattedText.Width : 0;
            var dy = valign == VerticalAlignment.Middle ? -formattedText.Height / 2 : valign == VerticalAlignment.Bottom ? -formattedText.Height : 0;

            _dc.PushTransform(new TranslateTransform(p.X, p.Y));
            _dc.PushTransform(new RotateTransform(rotate));
            _dc.DrawText(formattedText, new Point(dx, dy));
            _dc.Pop();
            _dc.Pop();
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }

            var formattedText = CreateText(text, fontFamily, fontSize, fontWeight, Brushes.Black);
            return new OxySize(formattedText.Width, formattedText.Height);
        }

        public override void PushClip(OxyRect clippingRectangle)
        {
            _dc.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
            _clipCount++;
        }

        public override void PopClip()
        {
            _dc.Pop();
            _clipCount--;
        }

        private FormattedText CreateText(string text, string fontFamily, double fontSize, double fontWeight, Brush brush)
        {
            var weight = fontWeight >= 1 && fontWeight <= 999 ? FontWeight.FromOpenTypeWeight((int)fontWeight) : System.Windows.FontWeights.Normal;
            var typeface = new Typeface(new FontFamily(fontFamily ?? DefaultFont), FontStyles.Normal, weight, FontStretches.Normal);
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize > 0 ? fontSize : 12, brush, _pixelsPerDip);
        }

        private static Brush CreateBrush(OxyColor color)
        {
            var brush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            brush.Freeze();
            return brush;
        }

        private static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(CreateBrush(stroke), thickness)
            {
                LineJoin = lineJoin == LineJoin.Round ? PenLineJoin.Round : lineJoin == LineJoin.Bevel ? PenLineJoin.Bevel : PenLineJoin.Miter
            };
            if (dashArray != null && dashArray.Length > 0)
            {
                // OxyPlot's dashes, like WPF's, are multiples of the line thickness.
                pen.DashStyle = new DashStyle(dashArray, 0);
            }

            pen.Freeze();
            return pen;
        }

        private static StreamGeometry CreateGeometry(IList<ScreenPoint> points, bool closed)
        {
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(new Point(points[0].X, points[0].Y), closed, closed);
                for (var i = 1; i < points.Count; i++)
                {
                    context.LineTo(new Point(points[i].X, points[i].Y), true, false);
                }
            }

            geometry.Freeze();
            return geometry;
        }
    }
}
