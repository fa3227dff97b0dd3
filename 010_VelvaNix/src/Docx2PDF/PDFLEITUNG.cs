/*
 * Reuses the PDFBELAST report with templatePath overridden to the \Leitung\ folder; the
 * constructor only forwards its arguments.
 */
using DadexModels.Model;

namespace VelvaNix.Docx2PDF
{
    public class PDFLEITUNG : PDFBELAST
    {
        public override string templatePath { get; set; } = @"\Leitung\";
        public PDFLEITUNG(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph):base(Container, sExceltemplatefile, includeGraph)
        {

        }
    }
}
