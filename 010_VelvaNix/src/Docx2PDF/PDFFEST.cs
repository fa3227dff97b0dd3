/*
 * Reuses the PDFALLGEMEIN report with the \Festigkeit\ template folder, passing all arguments
 * unchanged; the class has no modifier, so it is internal.
 */
using DadexModels.Model;
using System.ComponentModel;

namespace VelvaNix.Docx2PDF
{
    class PDFFEST : PDFALLGEMEIN
    {
        public override string templatePath { get; set; } = @"\Festigkeit\";
        public PDFFEST(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
        }
    }
}
