// Stand-in for Spire.Doc's Document (see Spire.csproj): the .docx is opened in memory with
// DocumentFormat.OpenXml; Replace and FindAllString work on the text of each paragraph of the body,
// headers and footers, also where Word split it over several runs. SaveToFile(..., FileFormat.PDF)
// is no Word to PDF conversion: it writes the document's text (PdfStandIn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    public enum FileFormat
    {
        Docx,
        PDF
    }

    public class Document : IDisposable
    {
        private MemoryStream _stream;

        internal WordprocessingDocument Package { get; private set; }

        public void LoadFromFile(string fileName)
        {
            Dispose();
            _stream = new MemoryStream();
            byte[] bytes = File.ReadAllBytes(fileName);
            _stream.Write(bytes, 0, bytes.Length);
            Package = WordprocessingDocument.Open(_stream, true);
        }

        /// <summary>
        /// The body, then every header and footer.
        /// </summary>
        private IEnumerable<OpenXmlElement> Roots
        {
            get
            {
                MainDocumentPart main = Package.MainDocumentPart;
                yield return main.Document.Body;
                foreach (var header in main.HeaderParts) yield return header.Header;
                foreach (var footer in main.FooterParts) yield return footer.Footer;
            }
        }

        private IEnumerable<W.Paragraph> Paragraphs => Roots.SelectMany(r => r.Descendants<W.Paragraph>()).ToList();

        /// <summary>
        /// Replaces every occurrence and returns how many there were.
        /// </summary>
        public int Replace(string matchString, string newValue, bool caseSensitive, bool wholeWord)
        {
            int count = 0;
            foreach (W.Paragraph paragraph in Paragraphs)
            {
                List<W.Text> texts = ParagraphText.Texts(paragraph);
                List<int> found = ParagraphText.Find(ParagraphText.Concat(texts), matchString, caseSensitive, wholeWord);
                // From the last to the first, so the positions of the earlier ones stay valid.
                for (int i = found.Count - 1; i >= 0; i--)
                {
                    ParagraphText.ReplaceAt(texts, found[i], matchString.Length, newValue);
                }
                count += found.Count;
            }
            return count;
        }

        /// <summary>
        /// Null when the text does not occur, as Spire.Doc returns.
        /// </summary>
        public TextSelection[] FindAllString(string matchString, bool caseSensitive, bool wholeWord)
        {
            var selections = new List<TextSelection>();
            foreach (W.Paragraph paragraph in Paragraphs)
            {
                foreach (int start in ParagraphText.Find(ParagraphText.Concat(ParagraphText.Texts(paragraph)), matchString, caseSensitive, wholeWord))
                {
                    selections.Add(new TextSelection(this, paragraph, start, matchString.Length));
                }
            }
            return selections.Count > 0 ? selections.ToArray() : null;
        }

        public Section LastSection => new Section(this, Package.MainDocumentPart.Document.Body);

        public void SaveToFile(string fileName, FileFormat fileFormat)
        {
            if (fileFormat == FileFormat.PDF)
            {
                PdfStandIn.Write(Package.MainDocumentPart.Document.Body, fileName);
                return;
            }
            using (Package.Clone(fileName))
            {
            }
        }

        public void Dispose()
        {
            Package?.Dispose();
            _stream?.Dispose();
        }
    }

    /// <summary>
    /// The body of the document (one section: a .docx may hold more, the stand-in adds to the end).
    /// </summary>
    public class Section
    {
        private readonly Document _document;
        private readonly W.Body _body;

        internal Section(Document document, W.Body body)
        {
            _document = document;
            _body = body;
        }

        /// <summary>
        /// A new paragraph at the end, before the section properties that close the body.
        /// </summary>
        public Paragraph AddParagraph()
        {
            var paragraph = new W.Paragraph();
            W.SectionProperties sectionProperties = _body.Elements<W.SectionProperties>().LastOrDefault();
            if (sectionProperties != null) sectionProperties.InsertBeforeSelf(paragraph);
            else _body.AppendChild(paragraph);
            return new Paragraph(_document, paragraph);
        }
    }

    /// <summary>
    /// Something a paragraph holds: its OpenXml elements, made when it is first inserted.
    /// </summary>
    public abstract class DocumentObject
    {
        protected DocumentObject(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        internal abstract OpenXmlElement[] Elements { get; }
    }

    public class DocumentObjectCollection
    {
        private readonly OpenXmlElement _owner;

        internal DocumentObjectCollection(OpenXmlElement owner)
        {
            _owner = owner;
        }

        public int Count => _owner.ChildElements.Count;

        public int IndexOf(DocumentObject entity) => _owner.ChildElements.ToList().IndexOf(entity.Elements[0]);

        public void Insert(int index, DocumentObject entity)
        {
            OpenXmlElement anchor = index < Count ? _owner.ChildElements[index] : null;
            foreach (OpenXmlElement element in entity.Elements)
            {
                if (anchor != null) anchor.InsertBeforeSelf(element);
                else _owner.AppendChild(element);
            }
        }
    }
}
