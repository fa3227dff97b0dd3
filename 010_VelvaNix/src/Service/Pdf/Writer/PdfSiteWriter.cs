/*
 * Writes a site block to the report: site number, name, address lines and, if present, the meter
 * number. A null site adds nothing. Null name and address parts become empty strings, and a site
 * without a meter number gets an empty line in place of the meter line.
 */
using System.Collections.Generic;
using ClientModels.Models;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfSiteWriter : PdfBaseWriter
    {
        public PdfSiteWriter(SiteModel site)
        {
            Site = site;
        }

        private SiteModel Site { get; set; }

        private Table Table { get; set; }


        public override Document AddContentToDocument(Document document)
        {
            PdfDocument = document;
            AddSiteInfo();

            return PdfDocument;
        }

        private void AddSiteInfo()
        {
            if (Site == null) return;
            // Opens the block before its lines are added; each list entry is one line.
            Add1ColsBlock(false);
            AddTo1ColsBlock(new List<string>
            {
                $"{Resources.SiteNo}: {Site.SiteNo}",
                Site.SiteName ?? "",
                Site.GetNameForAddress() ?? "",
                Site.GetStreetAndNumber() ?? "",
                Site.GetPostalCodeAndCity() ?? "",
                !string.IsNullOrEmpty(Site.MeterNo) ? $"{Resources.MeterNo} : {Site.MeterNo}" : string.Empty,
            });
        }
    }
}
