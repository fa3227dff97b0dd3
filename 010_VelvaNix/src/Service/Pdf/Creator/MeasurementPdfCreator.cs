using CommandCommunication.Interface;
using VelvaNix.Docx2PDF;
using VelvaNix.PdfService.Pdf;
using System;
using System.Threading.Tasks;

namespace VelvaNix.Service.Pdf.Creator
{
    /// <summary>
    /// Report of one measurement: own address, the measurement's header, its customer and site, the
    /// measurement itself, date and signature, page numbers. Subclasses pick the container type.
    /// </summary>
    public abstract class MeasurementPdfCreator : BasePdfCreator
    {
        protected MeasurementPdfCreator(IMeasurementContainer container)
        {
            Container = container;
            IncludeProperties = new IncludeProperties()
            {
                IncludeCustomerInfo = true,
                IncludeCustomerInfoVisible = true,
                IncludeGraph = true,
                UseAvgValuesVisible = UseAvgValuesVisible(),
                SelectedGraphSectionVisible = true
            };
            CheckComment(container);
            IncludeSignatureVisible = PDFHelpers.AllowSignaturePad;
        }

        public IMeasurementContainer Container { get; }

        /// <summary>
        /// The header is written first: a TRGI writer clears IncludeCustomerInfo when it is made, so
        /// its reports leave customer and site out.
        /// </summary>
        public override Task CreatePDF(Action onSuccess = null)
        {
            return Task.Run(() =>
            {
                AddOwnAddress();
                AddMeasurementHeaderToDocument(Container);
                if (IncludeProperties.IncludeCustomerInfo)
                {
                    AddCustomerForMeasurement(Container);
                    AddSiteForMeasurement(Container);
                }
                AddMeasurementsToDocument(Container);
                AddDateAndSignatur();
                AddPageFooter();
                onSuccess?.Invoke();
            });
        }
    }
}
