// Stand-in for Spire.Doc's Word to PDF conversion (see Spire.csproj), which no served package does:
// the text of each paragraph of the body (tables and text boxes included, check boxes as [x] and
// [ ]) is written line by line onto A4 pages with PdfSharpCore. Layout, formatting, pictures,
// headers and footers are not converted.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    internal static class PdfStandIn
    {
        private const double Margin = 56, LineHeight = 14;

        public static void Write(W.Body body, string fileName)
        {
            var pdf = new PdfDocument();
            var font = new XFont("Arial", 10);
            PdfPage page = null;
            XGraphics graphics = null;
            double y = 0;
            foreach (string line in body.Descendants<W.Paragraph>().SelectMany(p => Wrap(Text(p), font)))
            {
                if (page == null || y > page.Height.Point - Margin)
                {
                    graphics?.Dispose();
                    page = pdf.AddPage();
                    graphics = XGraphics.FromPdfPage(page);
                    y = Margin;
                }
                graphics.DrawString(line, font, XBrushes.Black, new XPoint(Margin, y + LineHeight));
                y += LineHeight;
            }
            graphics?.Dispose();
            if (pdf.PageCount == 0) pdf.AddPage();
            pdf.Save(fileName);
        }

        /// <summary>
        /// The paragraph's own text (not that of text boxes in it, which are paragraphs of their own).
        /// </summary>
        private static string Text(W.Paragraph paragraph)
        {
            var text = new StringBuilder();
            foreach (var element in paragraph.Descendants().Where(e => e.Ancestors<W.Paragraph>().First() == paragraph))
            {
                switch (element)
                {
                    case W.Text t: text.Append(t.Text); break;
                    case W.TabChar _: text.Append("    "); break;
                    case W.Break _: text.Append('\n'); break;
                    case W.CheckBox box:
                        bool isChecked = box.GetFirstChild<W.Checked>()?.Val?.Value ?? box.GetFirstChild<W.DefaultCheckBoxFormFieldState>()?.Val?.Value ?? false;
                        text.Append(isChecked ? "[x]" : "[ ]");
                        break;
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Lines that fit between the margins, broken at spaces.
        /// </summary>
        private static IEnumerable<string> Wrap(string text, XFont font)
        {
            var measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards);
            double width = 595 - 2 * Margin;
            foreach (string paragraphLine in text.Split('\n'))
            {
                string line = "";
                foreach (string word in paragraphLine.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && measure.MeasureString(candidate, font).Width > width)
                    {
                        yield return line;
                        line = word;
                    }
                    else line = candidate;
                }
                yield return line;
            }
        }
    }
}
