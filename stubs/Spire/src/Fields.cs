// Stand-in for Spire.Doc.Fields (see Spire.csproj): a run of text, a picture, and the legacy Word
// check box form field (FORMCHECKBOX), written as OpenXml runs.
using System.Linq;
using DocumentFormat.OpenXml;
using Spire.Doc.Documents;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc.Fields
{
    public class TextRange : DocumentObject
    {
        private readonly W.Run _run;

        internal TextRange(Document document, W.Run run) : base(document)
        {
            _run = run;
        }

        internal override OpenXmlElement[] Elements => new OpenXmlElement[] { _run };

        public string Text => string.Concat(_run.Descendants<W.Text>().Select(t => t.Text));

        public Paragraph OwnerParagraph => new Paragraph(Document, _run.Ancestors<W.Paragraph>().First());
    }

    public class DocPicture : DocumentObject
    {
        private readonly W.Run _run;

        internal DocPicture(Document document, W.Run run) : base(document)
        {
            _run = run;
        }

        internal override OpenXmlElement[] Elements => new OpenXmlElement[] { _run };
    }

    /// <summary>
    /// Name and Checked are written when the field is inserted into a paragraph.
    /// </summary>
    public class CheckBoxFormField : DocumentObject
    {
        private OpenXmlElement[] _elements;

        public CheckBoxFormField(Document document) : base(document)
        {
        }

        public string Name { get; set; }

        public bool Checked { get; set; }

        internal override OpenXmlElement[] Elements => _elements ?? (_elements = new OpenXmlElement[]
        {
            new W.Run(new W.FieldChar(new W.FormFieldData(
                new W.FormFieldName { Val = Name },
                new W.Enabled(),
                new W.CalculateOnExit { Val = false },
                new W.CheckBox(new W.AutomaticallySizeFormField(), new W.DefaultCheckBoxFormFieldState { Val = Checked })))
            { FieldCharType = W.FieldCharValues.Begin }),
            new W.Run(new W.FieldCode(" FORMCHECKBOX ") { Space = SpaceProcessingModeValues.Preserve }),
            new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.End })
        });
    }
}
