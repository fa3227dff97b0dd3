using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using CommandCommunication.Interface;
using DadexModels.Model;
using Spire.Doc;
using VelvaNix.Database;
using VelvaNix.Service.Pdf;
using VelvaNix.Service.Pdf.Creator;

namespace VelvaNix.Docx2PDF
{
    /// <summary>
    /// Base of the Word-template reports. The constructor reads the texts every report puts into its
    /// placeholders (own address, customer, site, device, comment, test and adaptation time);
    /// Export2Docx fills a template with the report's placeholders and writes it as PDF.
    /// </summary>
    public abstract class PDFBase
    {
        protected MeasurementContainer Container { get; }

        public string CurrentDate { get; set; }
        public string OwnCompanyName { get; set; }
        public string OwnAdressStreet { get; set; }
        public string OwnAdressStreetNo { get; set; }
        public string OwnAdressPostalCode { get; set; }
        public string OwnAdressCity { get; set; }
        public string ProtokollUeberschrift { get; set; }
        public string ProtokollMessdatum { get; set; }
        public string CustomerNo { get; set; }
        public string CompanyName { get; set; }
        public string CustomerStreet { get; set; }
        public string CustomerStreetNo { get; set; }
        public string CustomerPostalCode { get; set; }
        public string CustomerCity { get; set; }
        public string SiteNo { get; set; }
        public string SiteName { get; set; }
        public string SiteFirstname { get; set; }
        public string SiteLastname { get; set; }
        public string SiteStreet { get; set; }
        public string SiteStreetNo { get; set; }
        public string SitePostalCode { get; set; }
        public string SiteCity { get; set; }
        public string GeraetTyp { get; set; }
        public string Medium { get; set; }
        public string SerienNr { get; set; }
        public string FirmwareVersion { get; set; }
        public string Kommentar { get; set; }
        public string Pruefzeit { get; set; }
        public string Anpasszeit { get; set; }

        /// <summary>
        /// One entry per table value of the measurement, filled by GetTablevaluesFromContainer.
        /// </summary>
        public List<TableValue> TableValues { get; } = new List<TableValue>();

        public string DocxTemplatePath => PDFHelpers.PathDocxTemplates;
        public string PdfPotocolPath => PDFHelpers.PathPdfProtocols;

        /// <summary>
        /// Own address from the database; customer and site through the site the measurement is
        /// assigned to (none: their texts stay null and the placeholders show "---").
        /// </summary>
        protected PDFBase(MeasurementContainer Container)
        {
            this.Container = Container;
            CurrentDate = DateTime.Now.ToShortDateString();

            var own = new OwnAddressModel(RepositoryAccess.Repo);
            OwnCompanyName = own.GetNameForAddress();
            OwnAdressStreet = own.Street;
            OwnAdressStreetNo = own.StreetNo;
            OwnAdressPostalCode = own.PostalCode;
            OwnAdressCity = own.City;

            SiteModel site = BasePdfCreator.GetSiteForMeasurement(Container);
            CustomerModel customer = BasePdfCreator.GetCustomerForSite(site);
            CustomerNo = customer?.CustomerNo;
            CompanyName = customer?.GetNameForAddress();
            CustomerStreet = customer?.Street;
            CustomerStreetNo = customer?.StreetNo;
            CustomerPostalCode = customer?.PostalCode;
            CustomerCity = customer?.City;
            SiteNo = site?.SiteNo;
            SiteName = site?.SiteName;
            SiteFirstname = site?.FirstName;
            SiteLastname = site?.LastName;
            SiteStreet = site?.Street;
            SiteStreetNo = site?.StreetNo;
            SitePostalCode = site?.PostalCode;
            SiteCity = site?.City;

            ProtokollUeberschrift = Container.MeasureControl.MeasureProgramName;
            ProtokollMessdatum = $"{Container.MeasurementDate.Date:G}";
            var info = Container.DeviceInfo.DeviceInfo;
            GeraetTyp = info.UnitType.ToString();
            SerienNr = info.MIN.Serial;
            FirmwareVersion = info.Softwareversion.ToString();
            Medium = Container.MeasureControl.HasNoMedium ? null : Container.MeasureControl.FuelName;
            Kommentar = new MeasurementComment(Container.MeasurementDate).Text;
            GetTablevaluesFromContainer(Container.SelectedControl.TableValues.Collection);
        }

        /// <summary>
        /// Reads every table value as ID, name, formatted last value and unit. The test time (ID
        /// 346) and the adaptation time (ID 348) are table values too.
        /// </summary>
        public void GetTablevaluesFromContainer(ObservableCollection<IMeasureValue> collection)
        {
            TableValues.Clear();
            foreach (var item in collection)
            {
                TableValues.Add(new TableValue(item.ValueID.ToString(), item.Name, item.FormatedValue, item.Unit));
            }
            Pruefzeit = TableValues.FirstOrDefault(t => t.MeasurementID == "346")?.MeasurementFormatedValue;
            Anpasszeit = TableValues.FirstOrDefault(t => t.MeasurementID == "348")?.MeasurementFormatedValue;
        }

        /// <summary>
        /// The table value with this ID, or "n/a" for each text when the measurement has none.
        /// </summary>
        public TableValue GetTableValueAndUnitFromCollection(string measurementID)
        {
            return TableValues.FirstOrDefault(t => t.MeasurementID == measurementID)
                ?? new TableValue(measurementID, "n/a", "n/a", "n/a");
        }

        /// <summary>
        /// Fills the template templatePath + templateFile: every placeholder key is replaced by its
        /// value (case-insensitive, whole words; TRGI placeholders become a check box and text), the
        /// graph is added at the end when includeGraph is set, and the result is saved as PDF in
        /// pdfPath, named after the template and the measurement date ($Messdatum). keepDocx also
        /// keeps the filled .docx beside it (when PDFHelpers.CreateDOCXFiles), openDocumentAfter
        /// opens the PDF. All callers pass generateXlsx = false: no Excel copy is made. Errors are
        /// shown, not thrown.
        /// </summary>
        protected void Export2Docx(bool generateXlsx, bool openDocumentAfter, bool keepDocx, string pdfPath, string templatePath,
            string templateFile, List<Placeholder> placeholders, bool includeGraph)
        {
            try
            {
                Document document = new Document();
                document.LoadFromFile(Path.Combine(templatePath, templateFile));
                foreach (Placeholder placeholder in placeholders)
                {
                    if (placeholder.IsTrgiData)
                        PDFHelpers.ReplaceTRGI(document, placeholder.Key, placeholder.Value, placeholder.TrgiData);
                    else
                        document.Replace(placeholder.Key, placeholder.Value, false, true);
                }

                if (includeGraph)
                {
                    var writer = new PngGraphViewModel();
                    writer.WritePngFile(Container.SelectedControl.GraphValues);
                    document.LastSection.AddParagraph().AppendPicture(writer.PngFileName);
                }

                string date = string.Join("-", PDFHelpers.GetTimestampMessdatum(placeholders).Split(Path.GetInvalidFileNameChars()));
                string filename = Path.Combine(pdfPath, Path.GetFileNameWithoutExtension(templateFile) + "_" + date);
                if (keepDocx && PDFHelpers.CreateDOCXFiles)
                    document.SaveToFile(filename + ".docx", FileFormat.Docx);
                document.SaveToFile(filename + ".pdf", FileFormat.PDF);

                if (openDocumentAfter) Process.Start(filename + ".pdf");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler in Export2Docx\n" + ex.Message);
            }
        }
    }
}
