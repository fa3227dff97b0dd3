using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClientModels.Models;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using UglyToad.PdfPig;
using VelvaNix.Docx2PDF;
using VelvaNix.Service.Pdf.Creator;
using VelvaNix.ViewModel;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace VelvaNix.Tests.App.Pdf
{
    /// <summary>
    /// The PDF reports of a customer with a site and a stored flue gas measurement. The
    /// export dialog (PDFExportViewModel) opens only behind LicenseLimitationModel.CanExportPdf
    /// (licence or running trial); the tests begin behind that check, with what the dialog's OK
    /// does: the creator writes the report, SaveDocument saves it where the save dialog pointed.
    /// The report's graph is left out: PngGraphViewModel draws with WPF (OxyPlot.Wpf), which .NET
    /// here lacks; the MigraDoc report then goes on without it, the Word path is told to omit it.
    /// </summary>
    public class PdfReportTests
    {
        [Fact]
        public Task Customer_report_lists_its_site_and_measurement() =>
            WpfHost.Run(typeof(PdfReports), nameof(PdfReports.Customer_report_lists_its_site_and_measurement));

        [Fact]
        public Task Measurement_report_holds_program_customer_and_values() =>
            WpfHost.Run(typeof(PdfReports), nameof(PdfReports.Measurement_report_holds_program_customer_and_values));

        [Fact]
        public Task Word_template_is_filled_and_written_as_pdf() =>
            WpfHost.Run(typeof(PdfReports), nameof(PdfReports.Word_template_is_filled_and_written_as_pdf));

        [Fact]
        public Task Placeholder_help_lists_what_the_combustion_report_fills() =>
            WpfHost.Run(typeof(PdfReports), nameof(PdfReports.Placeholder_help_lists_what_the_combustion_report_fills));
    }

    internal sealed class PdfReports : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        private static readonly DateTime Date = new DateTime(2024, 3, 1, 9, 30, 0);

        private readonly string _folder = Directory.CreateTempSubdirectory("VelvaNix.Pdf.").FullName;
        private readonly CustomerModel _customer;
        private readonly SiteModel _site;
        private readonly int _measurement;

        public PdfReports()
        {
            // The program reads these folders at its start (PDFHelpers.ReadSettingsFromINI).
            PDFHelpers.PathDocxTemplates = Path.Combine(_folder, "Templates");
            PDFHelpers.PathPdfProtocols = Path.Combine(_folder, "Protocols");

            var repo = AppDatabase.Repo;
            _customer = new CustomerModel(repo) { CustomerNo = "C" + Guid.NewGuid().ToString("N")[..8], CompanyName = "Acme Heating", Street = "Mill Lane", StreetNo = "4", PostalCode = "12345", City = "Oldtown" };
            _customer.SaveToRepo();
            _site = new SiteModel(repo) { SiteNo = "S" + Guid.NewGuid().ToString("N")[..8], SiteName = "Boiler house", Customer = _customer };
            _site.SaveToRepo();
            _measurement = StoredMeasurement.Save(_site, Date);
        }

        public void Dispose()
        {
            AppDatabase.Repo.DeleteBlob(AppDatabase.Repo.GetObjectWithID<DatabaseClasses.DBBlobModel>(_measurement), true);
            _site.DeleteFromRepo();
            _customer.DeleteFromRepo();
            Directory.Delete(_folder, true);
        }

        private static string Text(string file)
        {
            using var pdf = PdfDocument.Open(file);
            return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
        }

        private async Task<string> Export(BasePdfCreator creator)
        {
            var written = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            await creator.CreatePDF(() => written.TrySetResult());
            await written.Task.WaitAsync(Wait);
            var file = Path.Combine(_folder, "report.pdf");
            // skipViewer: the program opens the file in the PDF viewer afterwards.
            Assert.Null(await creator.SaveDocument(file, true));
            return Text(file);
        }

        public async Task Customer_report_lists_its_site_and_measurement()
        {
            var text = await Export(new CustomerPdfCreator(_customer));

            // Customer and site stand side by side: their lines interleave in the page's text.
            Assert.Contains("Customer no.:: " + _customer.CustomerNo, text);
            Assert.Contains("Acme Heating", text);
            Assert.Contains("12345 Oldtown", text);
            Assert.Contains("Site number:: " + _site.SiteNo, text);
            Assert.Contains("Boiler house", text);
            Assert.Contains($"Measurement {Date:G}", text);
            Assert.Contains("O2 % 3.5 CO ppm 42", text);
        }

        public async Task Measurement_report_holds_program_customer_and_values()
        {
            var text = await Export(new DadexPdfCreator(await StoredMeasurement.Load(_measurement)));

            Assert.Contains("Test report Flue gas", text);
            Assert.Contains("Acme Heating", text);
            Assert.Contains("Boiler house", text);
            Assert.Contains("Natural gas", text);
            Assert.Contains("O2 % 3.5 CO ppm 42", text);
        }

        public async Task Word_template_is_filled_and_written_as_pdf()
        {
            // The combustion report reads its template from DocxTemplatePath + "\\VERBRENNUNG\\"
            // (a Windows path: on Linux one folder of that name).
            var templates = PDFHelpers.PathDocxTemplates + "\\VERBRENNUNG\\";
            Directory.CreateDirectory(templates);
            Directory.CreateDirectory(PDFHelpers.PathPdfProtocols);
            using (var doc = WordprocessingDocument.Create(Path.Combine(templates, "Report.docx"), WordprocessingDocumentType.Document))
            {
                // Word splits text into runs as it likes: a placeholder over two runs is found too.
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(
                    new W.Paragraph(new W.Run(new W.Text("Customer: $KundeFirma"))),
                    new W.Paragraph(new W.Run(new W.Text("Site: $Anlage")), new W.Run(new W.Text("Bezeichnung"))),
                    new W.Paragraph(new W.Run(new W.Text("Fuel: $Brennstoff, O2 $O2Wert $O2Einheit")))));
            }

            PDFHelpers.CreatePDFperDOCX(await StoredMeasurement.Load(_measurement), "Report.docx", false);

            // Named after the template and the measurement date; the viewer the program then starts
            // is none here (its error is shown in a message box).
            var file = Directory.GetFiles(PDFHelpers.PathPdfProtocols, "Report_*.pdf").Single();
            Assert.Equal("Customer: Acme Heating Site: Boiler house Fuel: Natural gas, O2 3.5 %", Text(file));
        }

        public async Task Placeholder_help_lists_what_the_combustion_report_fills()
        {
            // The help beside the opened template, filtered by its text box to the combustion
            // report's template folder, against the keys the report sets (each once).
            var filled = new PDFCOMBUSTION(await StoredMeasurement.Load(_measurement), "Report.docx", false).ReplacePlaceholder.Select(p => p.Key).Distinct();
            var help = new ViewModelLocator().PlaceholderSelection;
            help.FilterText = "verbrennung";
            Assert.Equal(filled, help.PlaceholderItems.Select(p => p.Placeholder));
        }
    }
}
