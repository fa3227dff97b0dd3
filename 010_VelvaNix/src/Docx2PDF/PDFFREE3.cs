/*
 * Prepares a report on top of PDFCOMBUSTION. The constructor reloads the combustion data, rebuilds
 * the placeholders and keeps the template file and graph flag. Export2Excel must be called
 * separately and writes from the FREI folder.
 */
using DadexModels.Model;
using System.ComponentModel;
using System.Windows;

namespace VelvaNix.Docx2PDF
{
    //Ist die KaptielKlasse für FREI

    public class PDFFREE3 : PDFCOMBUSTION
    {
        private bool _includeGraph { get; set; }

        public PDFFREE3(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
            GetDataPDFFree3(Container);
            // Rebuilt only after GetDataPDFFree3 has loaded the data.
            ReplacePlaceholder = SetPlatzhalter();
            this.sExceltemplatefile = sExceltemplatefile;
            // Kept so the later Export2Excel call gets the constructor's graph flag.
            this._includeGraph = includeGraph;
        }


        public void GetDataPDFFree3(MeasurementContainer Container)
        {
            GetDataPDFCOMBUSTION(Container);
        }

        public void Export2Excel()
        {
            bool generateXlsx = false;
            var openDocumentAfter = true;
            var useRecentDocx = true;

            // The FREI folder is fixed here, not taken from a templatePath property.
            var templatePath = this.DocxTemplatePath + @"\FREI\";


            this.Export2Docx(generateXlsx, openDocumentAfter, useRecentDocx, this.PdfPotocolPath, templatePath, sExceltemplatefile, ReplacePlaceholder, this._includeGraph);
        }



    }
}
