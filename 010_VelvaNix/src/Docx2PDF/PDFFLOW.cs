/*
 * Prepares a report on top of PDFCOMBUSTION. The constructor loads the combustion data, rebuilds
 * the placeholder list and stores the template file and graph flag. Exporting is a separate
 * Export2Excel call that writes from the FLOW folder.
 */
using DadexModels.Model;
using System.ComponentModel;
using System.Windows;

namespace VelvaNix.Docx2PDF
{
    public class PDFFLOW : PDFCOMBUSTION
    {
        private bool _includeGraph { get; set; }

        public PDFFLOW(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container, sExceltemplatefile, includeGraph)
        {
            GetDataPDFFlow(Container);
            // Reassigns ReplacePlaceholder only after GetDataPDFFlow has reloaded the data.
            ReplacePlaceholder = SetPlatzhalter();
            this.sExceltemplatefile = sExceltemplatefile;
            // Stored for Export2Excel, which runs later and needs the flag given here.
            this._includeGraph = includeGraph;
        }


        public void GetDataPDFFlow(MeasurementContainer Container)
        {
            GetDataPDFCOMBUSTION(Container);
        }

        //gibt das erstellte Protokoll in PDF-Format aus.
        public void Export2Excel()
        {
            bool generateXlsx = false;
            var openDocumentAfter = true;
            var useRecentDocx = true;

            // The FLOW folder is fixed here rather than taken from a templatePath property.
            var templatePath = this.DocxTemplatePath + @"\FLOW\";


            this.Export2Docx(generateXlsx, openDocumentAfter, useRecentDocx, this.PdfPotocolPath, templatePath, sExceltemplatefile, ReplacePlaceholder, this._includeGraph);
        }

    }
}
