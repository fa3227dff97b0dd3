using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommandCommunication.SelectedControl;
using DadexModels.Model;
using VelvaNix.Docx2PDF;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Report of a DADEX measurement. Only these reports may also be written through a Word
    /// template (PDFHelpers.CreatePDFperDOCX); the templates offered are those of the folder the
    /// Docx2PDF report of the measurement's program reads.
    /// </summary>
    public class DadexPdfCreator : MeasurementPdfCreator
    {
        public DadexPdfCreator(MeasurementContainer container) : base(container)
        {
            IncludeTemplateVisible = PDFHelpers.AllowDocxTempaltes;
            PathToTemplates = Path.Combine(PDFHelpers.PathDocxTemplates, TemplateFolder(container.SelectedControl));
            DocxTemplates = new ObservableCollection<string>(PDFHelpers.GetExceltemplatefiles(PathToTemplates).Select(f => f.Name));
            SelectedExceltemplate = DocxTemplates.FirstOrDefault();
        }

        /// <summary>
        /// The template folder of each Docx2PDF report, as PDFHelpers.CreatePDFperDOCX picks them.
        /// </summary>
        private static string TemplateFolder(BaseSelectedControl control) => control switch
        {
            MeasAbwasserDWAControl _ or MeasAbwasserATVControl _ => "DWA139",
            MeasTRGIBelastPruefControl _ or MeasTRWIBelDN100Control _ or MeasTRWIBelDN50Control _ or MeasKunstoffrohreControl _
                or MeasPressverbindControl _ or MeasMetallverbindControl _ => "BELAST",
            MeasTRGIGebrauchPruefControl _ => "GEBRAUCH",
            Meas4PaTestControl _ => "4PA",
            MeasCombustionControl _ => "VERBRENNUNG",
            MeasFree3Control _ => "FREI",
            MeasFlowControl _ => "FLOW",
            MeasTRGIDichtPruefControl _ or MeasTRFDichtControl _ => "Dichtheit",
            MeasTRGILeitPruefControl _ => "Leitung",
            MeasDiffPressControl _ or MeasDruckPruefControl _ => "Druck",
            MeasTRFFestControl _ => "Festigkeit",
            MeasTemperatureControl _ => "Temperatur",
            _ => "Allgemein"
        };
    }
}
