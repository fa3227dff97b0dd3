/*
 * Provides the shared MigraDoc building blocks for the PDF protocol writers: a lazily created
 * document with its styles, the last section as the target for all content, and helpers for
 * headers, footers, rules, a logo, a date-and-signature block and a two-column info block. The
 * public Add methods take a Document, store it in PdfDocument and return it, so several writers
 * can be chained over one document. The two-column block keeps its table in a static field shared
 * by every writer instance. Add1ColsBlock opens the table, then two AddTo1ColsBlock calls fill its
 * left cell and then its right cell.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using VelvaNix.Database;
using VelvaNix.Docx2PDF;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using Shapes = MigraDocCore.DocumentObjectModel.Shapes;
using ImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace VelvaNix.Service.Pdf.Writer
{
    public abstract class PdfBaseWriter
    {
        // MigraDocCore loads image files through this (ImageSharp).
        static PdfBaseWriter() => ImageSource.ImageSourceImpl ??= new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();

        /// <summary>
        /// Null until a document is assigned or the getter creates one.
        /// </summary>
        private Document _pdfDocument;

        #region Proiperties

        /// <summary>
        ///     Das PDF Dokument. Wenn nicht definiert wird ein neues Dokumenten erzeugt
        /// </summary>
        protected Document PdfDocument
        {
            get
            {
                // A document created here gets fixed metadata and the styles from DefineStyles. A
                // document assigned through the setter is used as is, and DefineStyles does not
                // run for it.
                if (_pdfDocument == null)
                {
                    _pdfDocument = new Document();
                    _pdfDocument.Info.Title = "VelvaNix Protokoll";
                    _pdfDocument.Info.Subject = "VelvaNix Export";
                    _pdfDocument.Info.Author = "VelvaNix";

                    DefineStyles();
                }
                return _pdfDocument;
            }
            set { _pdfDocument = value; }
        }

        /// <summary>
        ///     Die Section, wenn nicht vorhanden wird eine neudefiniert
        /// </summary>
        protected Section Section
        {
            get
            {
                // A document without sections gets one A4 section. Otherwise content always goes
                // to the last existing section, so adding a section elsewhere redirects every
                // later call.
                if (PdfDocument.LastSection == null)
                {
                    Section section = PdfDocument.AddSection();
                    section.PageSetup.PageFormat = PageFormat.A4;
                }
                return PdfDocument.LastSection;
            }
        }

        #endregion Proiperties

        public abstract Document AddContentToDocument(Document document);

        /// <summary>
        ///     Die Unterschrift soll unten rechts angefügt werden
        /// </summary>
        /// <param name="document"> </param>
        /// <returns> </returns>
        public Document AddDateAndSignatur(Document document)
        {
            // Stores the caller's document so the Section property works on it.
            PdfDocument = document;

            Paragraph p = Section.AddParagraph();
            p.Format.SpaceBefore = "0.2cm";

            // The frame is anchored to the bottom of the page and centred between the margins. The
            // block therefore sits at the page foot rather than directly after the preceding text.
            Shapes.TextFrame frame = p.Section.AddTextFrame();
            frame.Width = "160mm";
            frame.Height = "10mm";
            frame.RelativeHorizontal = Shapes.RelativeHorizontal.Margin;
            frame.RelativeVertical = Shapes.RelativeVertical.Page;
            frame.Left = Shapes.ShapePosition.Center;
            frame.Top = Shapes.ShapePosition.Bottom;

            //Table
            Table table = frame.AddTable();
            // The column widths add up to the frame width: 16/2 - 0.1 = 7.9 cm, plus a 0.2 cm gap,
            // plus 7.9 cm gives 16 cm. The top borders of the two outer columns draw the lines
            // above the date and signature labels.
            Column column = table.AddColumn(Unit.FromCentimeter(frame.Width.Centimeter / 2 - 0.1));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Top.Width = 0.5;
            table.AddColumn(Unit.FromCentimeter(0.2));
            column = table.AddColumn(Unit.FromCentimeter(frame.Width.Centimeter / 2 - 0.1));
            column.Borders.Top.Width = 0.5;

            // With a signature, an extra row above the labels holds today's date on the left and
            // the signature image on the right. Its borders are hidden, so the lines appear only
            // above the label row.
            if (PDFHelpers.IncludeSignature)
            {
                Row row = table.AddRow();
                row.Borders.Visible = false;
                string path = PDFHelpers.PathTempPNGs + "\\unterschrift.png";
                // The image is read from the temporary PNG folder under the fixed name
                // unterschrift.png. Locking the aspect ratio lets the height of 50 set its whole
                // size.
                Shapes.Image signatureIcon = row.Cells[2].AddParagraph().AddImage(ImageSource.FromFile(path));
                signatureIcon.LockAspectRatio = true;
                signatureIcon.Height = 50;
                // Uses a fixed day.month.year pattern, independent of the current culture.
                string date = DateTime.Now.ToString("dd.MM.yyyy");
                row.Cells[0].AddParagraph(date);
                row.Cells[0].VerticalAlignment = VerticalAlignment.Bottom;
                // The taller signature row needs more room at the page foot, and the larger bottom
                // margin keeps body text from running under the frame.
                Section.PageSetup.BottomMargin = "3.5cm";
            }

            // The label row is added in both cases and always ends up as the bottom row of the
            // table.
            Row row2 = table.AddRow();
            row2.Cells[0].AddParagraph(Resources.Date + ":");
            row2.Cells[2].AddParagraph(Resources.Signature + ":");

            return PdfDocument;
        }

        /// <summary>
        ///     Die Fußzeile einfügen
        /// </summary>
        /// <param name="document"> </param>
        /// <returns> </returns>
        public Document AddPageFooter(Document document)
        {
            PdfDocument = document;
            Paragraph paragraph = new Paragraph();
            // The leading tab moves the page number away from the left margin.
            paragraph.AddTab();
            paragraph.AddPageField();
            // The paragraph goes into the primary footer of the last section only.
            Section.Footers.Primary.Add(paragraph);

            return PdfDocument;
        }

        protected void AddImageToSection(string name)
        {
            string databasePath = SQLDBGeneric.GetDatabasePath();
            // The logo is always Logo.bmp in the database folder, and nothing is added when that
            // file does not exist.
            databasePath = Path.Combine(databasePath, "Logo.bmp");

            if (File.Exists(databasePath))
            {
                Shapes.Image image = Section.AddImage(ImageSource.FromFile(databasePath));
                image.Height = "2.5cm";
                image.LockAspectRatio = true;
                image.RelativeVertical = Shapes.RelativeVertical.Line;
                image.RelativeHorizontal = Shapes.RelativeHorizontal.Page;
                image.Top = Shapes.ShapePosition.Top;
                image.Left = Shapes.ShapePosition.Right;
                // The image is positioned at the top right of the page relative to the current
                // line. Wrap style Through means surrounding text is not pushed aside by it.
                image.WrapFormat.Style = Shapes.WrapStyle.Through;
            }
        }

        protected void CreateHeader(string header)
        {
            // Each call adds another paragraph to the primary header of the last section, so two
            // calls stack two header lines.
            Paragraph paragraph = Section.Headers.Primary.AddParagraph();
            paragraph.AddText(header);
            paragraph.Format.Font.Size = 20;
            paragraph.Format.Alignment = ParagraphAlignment.Left;
        }

        protected void CreateHeader(string header1,string header2)
        {
            Paragraph paragraph = Section.Headers.Primary.AddParagraph();
            // The two tabs place header2 and then the date field on the 8 cm centre and 16 cm
            // right tab stops that DefineStyles gives the Header style. The date field uses the
            // short date format d.
            paragraph.AddFormattedText(header1, TextFormat.Bold);
            paragraph.Format.Font.Size = 9;
            paragraph.AddTab();
            paragraph.AddText(header2);
            paragraph.AddTab();
            paragraph.AddDateField("d");
            
        }

        protected void CreateFooter(string footer)
        {
            // Adds two separate paragraphs: the text left-aligned, then the page number
            // right-aligned on its own line below it.
            Paragraph paragraph = Section.Footers.Primary.AddParagraph();
            paragraph.AddText(footer);
            paragraph.Format.Font.Size = 9;
            paragraph.Format.Alignment = ParagraphAlignment.Left;

            paragraph = Section.Footers.Primary.AddParagraph();
            paragraph.AddPageField();
            paragraph.Format.Font.Size = 9;
            paragraph.Format.Alignment = ParagraphAlignment.Right;
        }

        protected void CreateFooter(string footer1, string footer2)
        {
            Paragraph paragraph = Section.Footers.Primary.AddParagraph();
            paragraph.AddText(footer1);
            paragraph.Format.Font.Size = 9;
            paragraph.AddTab();
            // The page field follows footer2 directly, with no space or tab between them.
            paragraph.AddText(footer2);
            paragraph.AddPageField();
        }

        protected Paragraph AddHeaderWithLine(string header)
        {
            Paragraph paragraph = Section.AddParagraph();
            paragraph.AddFormattedText(header, TextFormat.Bold);
            paragraph.Format.Borders.Top.Width = 0;
            paragraph.Format.Borders.Left.Width = 0;
            paragraph.Format.Borders.Right.Width = 0;
            // Only the bottom border has a width, so the heading gets a thin rule underneath and
            // no frame.
            paragraph.Format.Borders.Bottom.Width = 0.5;
            paragraph.Format.SpaceBefore = "0.5cm";
            paragraph.Format.SpaceAfter = "0.1cm";

            return paragraph;
        }

        protected Paragraph AddLine()
        {
            // The single space gives the otherwise empty paragraph a line height, so its bottom
            // border draws a horizontal rule.
            Paragraph paragraph = Section.AddParagraph(" ");
            paragraph.Format.Borders.Top.Width = 0;
            paragraph.Format.Borders.Left.Width = 0;
            paragraph.Format.Borders.Right.Width = 0;
            paragraph.Format.Borders.Bottom.Width = 0.5;
            return paragraph;
        }

        protected Paragraph AddHeader(string header)
        {
            // Relies on the Heading style that DefineStyles adds.
            return Section.AddParagraph(header, "Heading");
        }

        /// <summary>
        /// Die benutzerdefinierten Dokumenten Mix
        /// </summary>
        protected void DefineStyles()
        {
            // Changes the built-in Normal, Header and Footer styles and adds Table, Reference,
            // Heading and SubHeading. The added styles inherit Verdana from Normal unless they set
            // their own font, as Table does with Times New Roman.
            Style style = PdfDocument.Styles["Normal"];
            
            style.Font.Name = "Verdana";
            
            style = PdfDocument.Styles["Header"];
            // The 8 cm centre stop and 16 cm right stop place the middle and right parts of header
            // and footer lines.
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            style = PdfDocument.Styles["Footer"];
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            // Create a new style called Table based on style Normal
            style = PdfDocument.Styles.AddStyle("Table", "Normal");
            style.Font.Name = "Times New Roman";
            style.Font.Size = 9;

            // Create a new style called Reference based on style Normal
            style = PdfDocument.Styles.AddStyle("Reference", "Normal");
            style.ParagraphFormat.SpaceBefore = "0.5cm";
            style.ParagraphFormat.SpaceAfter = "0.5cm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);

            style = PdfDocument.Styles.AddStyle("Heading", "Normal");
            style.Font.Size = 14;
            style.Font.Bold = true;
            style.ParagraphFormat.SpaceBefore = "0.5cm";
            style.ParagraphFormat.SpaceAfter = "0.1cm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);

            style = PdfDocument.Styles.AddStyle("SubHeading", "Normal");
            style.Font.Size = 9;
            style.Font.Bold = true;
            style.ParagraphFormat.SpaceBefore = "5mm";
            style.ParagraphFormat.SpaceAfter = "0.1cm";
            style.ParagraphFormat.TabStops.AddTabStop("16cm", TabAlignment.Right);
        }

        /// <summary>
        /// Die Seitenbreite wird ausgerechnet im <see cref="Document"/> in <see cref="PdfDocument"/>
        /// </summary>
        public double PageWidthInCm
        {
            get
            {
                // Reads the document's default page setup, not the section's, so section-level
                // margin changes such as the one in AddDateAndSignatur are not reflected. For
                // example, a 21 cm wide page with 2.5 cm margins on each side gives 21 - 5 = 16
                // cm.
                PageSetup setup = PdfDocument.DefaultPageSetup;
                double width = setup.PageWidth.Centimeter - (setup.LeftMargin.Centimeter + setup.RightMargin.Centimeter);
                return width;
            }
        }

        /// <summary>
        /// Shared by all instances and subclasses. Holds the two-column table currently being
        /// filled, or null when the next block must start a new table.
        /// </summary>
        private static Table _table2Columns;

        /// <summary>
        /// Erzeugt einen zweizeiligen Block in der aktuellen Section.
        /// Für jede zweite Spalte, kann man die Methode <see cref="AddTo1ColsBlock"/> aufrufen
        /// Falls die Angaben nicht zusammen gehören, kann man die Methode forceNewTable: true anwählen
        /// </summary>
        public void Add1ColsBlock(bool forceNewTable = false)
        {
            // With a 16 cm text width each half is 8 cm, so the columns become 8.1 cm and 7.9 cm,
            // still 16 cm together.
            double widthColumn = this.PageWidthInCm / 2;
            // An existing table is dropped when a new one is forced or when it belongs to another
            // document, so a block never continues into a different document.
            if (forceNewTable || (_table2Columns != null && _table2Columns.Document != this.PdfDocument)) _table2Columns = null;
            if (_table2Columns == null)
            {
                _table2Columns = this.Section.AddTable();
                _table2Columns.Borders.Visible = false;

                Column column = _table2Columns.AddColumn(Unit.FromCentimeter(widthColumn+0.1));
                column.Format.Alignment = ParagraphAlignment.Left;
                column = _table2Columns.AddColumn(Unit.FromCentimeter(widthColumn-0.1));
                column.Format.Alignment = ParagraphAlignment.Left;
            }
        }

        protected static Unit Y;

        /// <summary>
        /// Fügt einen String pro Zeile in einer predefinierten Block hinzu. 
        /// Die jedes zwei Block wird in der ersten Zelle vom Table hinzu gefügt
        /// Jede zwei Block wird in der zweiten Zelle vom Table hinzu gefügt
        /// </summary>
        /// <param name="columns"></param>
        public static void AddTo1ColsBlock(List<string> columns)
        {
            Row row;
            // The Comment of column 0 serves as a marker. After the left cell is written it reads
            // Filled, and the second call then writes into the same last row instead of adding
            // one. Add1ColsBlock must run first, because this method does not create a table.
            if (_table2Columns != null && _table2Columns.Columns[0].Comment == "Filled")
                row = _table2Columns.Rows[_table2Columns.Rows.Count - 1];
            else
                row = _table2Columns.AddRow();
            
            row.VerticalAlignment = VerticalAlignment.Top;

            if (_table2Columns.Columns[0].Comment == "Filled")
            {
                AddColumnInfo(columns, row.Cells[1].AddParagraph());
                // Clearing the field after the right cell ends the block, so the next
                // AddTo1ColsBlock needs a new Add1ColsBlock.
                _table2Columns = null; // sonst wird zu viel hinzugefügt
            }
            else
            {
                AddColumnInfo(columns, row.Cells[0].AddParagraph());
                _table2Columns.Columns[0].Comment = "Filled";
            }
        }

        private static void AddColumnInfo(List<string> columns, Paragraph paragraph)
        {
            for (int i = 0; i < columns.Count; i++)
            {
                // Null or empty entries are skipped with no blank line. Each kept entry is
                // followed by a line break, so the cell ends with one trailing break.
                if (!string.IsNullOrEmpty(columns[i]))
                {
                    paragraph.AddText(columns[i]);
                    paragraph.AddLineBreak();
                }
            }
        }

        public Document AddHeaderAndDateToDocument(Document document, string header)
        {
            PdfDocument = document;

            // The tab moves the date to the 16 cm right-aligned stop of the Heading style, placing
            // it at the right edge of the heading line. The date uses the current culture's short
            // format.
            Paragraph paragraph = Section.AddParagraph(header, "Heading");
            paragraph.AddTab();
            paragraph.AddFormattedText(DateTime.Now.ToShortDateString(), "Normal");

            return PdfDocument;
        }
    }
}
