/*
 * Reuses the PDFGEBRAUCH report and changes only its template folder, overriding templatePath with
 * \Dichtheit\ and passing every constructor argument straight to the base.
 */
using DadexModels.Model;
using System.ComponentModel;
using System.Windows;

namespace VelvaNix.Docx2PDF
{
    public class PDFDICHT : PDFGEBRAUCH
    {
        public override string templatePath { get; set; } = @"\Dichtheit\";
        public PDFDICHT(MeasurementContainer Container, string DocxTemplatefile, bool includeGraph) : base(Container, DocxTemplatefile, includeGraph)
        {

        }
    }
}
