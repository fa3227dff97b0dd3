using DadexModels.Model;

namespace VelvaNix.Docx2PDF
{
    /// <summary>
    /// General measurement report. It takes the full placeholder list of PDFCOMBUSTION (own address,
    /// customer, site, device and every value by ID, with start/end/average of IDs 54, 56, 68 and 70)
    /// and its own template folder, which PDFDRUCK, PDFFEST and PDFTEMP replace. Like PDFCOMBUSTION,
    /// nothing is written until Export2Excel is called.
    /// </summary>
    public class PDFALLGEMEIN : PDFCOMBUSTION
    {
        public virtual string templatePath { get; set; } = @"\Allgemein\";
        private bool _includeGraph { get; set; }

        public PDFALLGEMEIN(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
            _includeGraph = includeGraph;
        }

        public new void Export2Excel()
        {
            Export2Docx(false, true, true, PdfPotocolPath, DocxTemplatePath + templatePath, sExceltemplatefile, ReplacePlaceholder, _includeGraph);
        }
    }
}
