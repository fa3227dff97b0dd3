/*
 * Reuses the PDFALLGEMEIN report and changes only its template folder to \Druck\, passing all
 * constructor arguments unchanged to the base.
 */
using DadexModels.Model;
using System.ComponentModel;

namespace VelvaNix.Docx2PDF
{
    public class PDFDRUCK : PDFALLGEMEIN
    {
        public override string templatePath { get; set; } = @"\Druck\";
        public PDFDRUCK(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
        }

    }
}
