using DadexModels.Model;

namespace VelvaNix.Docx2PDF
{
    /// <summary>
    /// 4 Pa test report. Its values (56 draught, 60 and 70 differences) are in the placeholder list
    /// of PDFCOMBUSTION; like PDFDWA139 the constructor writes the report itself, from the 4PA
    /// template folder.
    /// </summary>
    public class PDF4PA : PDFCOMBUSTION
    {
        public PDF4PA(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
            Export2Docx(false, true, true, PdfPotocolPath, DocxTemplatePath + @"\4PA\", sExceltemplatefile, ReplacePlaceholder, includeGraph);
        }
    }
}
