/*
 * Reuses PDFALLGEMEIN with templatePath overridden to the \Temperatur\ folder; the constructor
 * only forwards its arguments.
 */
using DadexModels.Model;

namespace VelvaNix.Docx2PDF
{
    class PDFTEMP : PDFALLGEMEIN
    {
        public override string templatePath { get; set; } = "\\Temperatur\\";
        public PDFTEMP(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph) { }
    }
}
