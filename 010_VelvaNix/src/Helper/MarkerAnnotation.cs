/*
 * OxyPlot vertical line annotations tied to the x axis keyed "x1", each carrying a MarkerModel.
 * The base style is a blue dashed line two pixels wide; the preview variant changes it to a thin
 * dotted line.
 */
using ClientModels.Models;
using OxyPlot;
using OxyPlot.Annotations;
using System;

namespace VelvaNix.Helper
{
    public class MarkerAnnotation : LineAnnotation
    {
        /// <summary>
        /// Lets a plotted line be traced back to its marker.
        /// </summary>
        public MarkerModel Marker { get; set; }

        public MarkerAnnotation()
        {
            XAxisKey = "x1";
            Color = OxyColors.Blue;
            LineStyle = LineStyle.Dash;
            StrokeThickness = 2;
            Type = LineAnnotationType.Vertical;
            TextOrientation = AnnotationTextOrientation.Horizontal;
            TextVerticalAlignment = VerticalAlignment.Top;
            TextHorizontalAlignment = HorizontalAlignment.Left;
            TextPadding = 5;
            FontSize = 10;
        }

    }

    public class PreviewMarkerAnnotation : MarkerAnnotation
    {
        public PreviewMarkerAnnotation()
        {
            LineStyle = LineStyle.Dot;
            StrokeThickness = 1;
        }
    }


}
