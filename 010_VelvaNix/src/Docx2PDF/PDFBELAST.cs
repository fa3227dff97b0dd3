/*
 * Fills a report template with customer, site, device and measurement values and exports it, all
 * inside the constructor. GetDataPDFBelast first reads gas temperature, absolute pressure and
 * gauge pressure summaries from the selected control's table values into three properties. The
 * placeholder list then maps these, together with the base class's address, site and device
 * fields, onto template tokens. Finally Export2Docx runs against the folder formed by joining
 * DocxTemplatePath and templatePath.
 */
using DadexModels.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace VelvaNix.Docx2PDF
{
    public class PDFBELAST : PDFBase
    {
        /// <summary>
        /// Virtual so a derived class can name another folder. C# runs a derived class's field
        /// initializers before this constructor, so the path built in the constructor already sees
        /// an override's value.
        /// </summary>
        public virtual string templatePath { get; set; } = @"\BELAST\";
        /// <summary>
        /// Gauge pressure summary, set by GetDataPDFBelast and read by the $Druck and $70
        /// placeholders.
        /// </summary>
        public PDFHelpers.PressureOrTLuft presssure { get; set; }
        /// <summary>
        /// Absolute pressure summary, which feeds only the $68 placeholders.
        /// </summary>
        public PDFHelpers.PressureOrTLuft druckAbsolut { get; set; }
        /// <summary>
        /// Gas temperature summary, which feeds the $Temp and $56 placeholders.
        /// </summary>
        public PDFHelpers.PressureOrTLuft temperature { get; set; }



        public PDFBELAST(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container)
        {
            // Has to run before the placeholder list is built, because the list reads all three
            // summary properties.
            GetDataPDFBelast(Container);

            // Several tokens carry the same value so that templates using either naming scheme get
            // filled: $56WertMin, $56WMin and $TempMin all take temperature.TLuftMin. $68W and
            // $70W take the end value, not an average. Combined fields are joined with one space,
            // so street "A" and number "4" become "A 4".
            List<Placeholder> ReplacePlaceholder = new List<Placeholder>()
            {
            new Placeholder("$Datum", CurrentDate,false,false),
            new Placeholder("$eigeneAdresseFirma", OwnCompanyName,false,false),
            new Placeholder("$eigeneAdresseStrasse", OwnAdressStreet + " " + OwnAdressStreetNo,false,false),
            new Placeholder("$eigeneAdresseOrt", OwnAdressPostalCode + " " + OwnAdressCity,false,false),
            new Placeholder("$ProtokollUeberschrift", ProtokollUeberschrift,false,false),
            new Placeholder("$ReportInfo", ProtokollUeberschrift,false,false),
            new Placeholder("$Kundennr", CustomerNo,false,false),
            new Placeholder("$KundeFirma", CompanyName,false,false),
            new Placeholder("$KundeStrasse", CustomerStreet + " " + CustomerStreetNo,false,false),
            new Placeholder("$KundeOrt", CustomerPostalCode + " " + CustomerCity,false,false),
            new Placeholder("$Anlagenr",SiteNo,false,false),
            new Placeholder("$AnlageBezeichnung",SiteName,false,false),
            new Placeholder("$AnlageName",SiteFirstname + " " + SiteLastname,false,false),
            new Placeholder("$AnlageStrasse",SiteStreet + " " + SiteStreetNo,false,false),
            new Placeholder("$AnlageOrt",SitePostalCode + " " + SiteCity,false,false),
            new Placeholder("$Messdatum",ProtokollMessdatum,false,false),
            new Placeholder("$GeraeteTyp", GeraetTyp,false,false),
            new Placeholder("$Medium",Medium,false,false),
            new Placeholder("$Seriennr", SerienNr,false,false),
            new Placeholder("$Firmwareversion", FirmwareVersion,false,false),
            new Placeholder("$Kommentar",Kommentar,false,false),
            new Placeholder("$Prüfzeit",Pruefzeit,false,false),
            new Placeholder("$Anpasszeit",Anpasszeit,false,false),

            new Placeholder("$TempEinheit",temperature.TLuftEinheit,false,false),
            new Placeholder("$TempMin",temperature.TLuftMin,false,false),
            new Placeholder("$TempMax",temperature.TLuftMax,false,false),
            new Placeholder("$TempAvg",temperature.TLuftAvg,false,false),
            new Placeholder("$56WertMin",temperature.TLuftMin,false,false),
            new Placeholder("$56WertMax",temperature.TLuftMax,false,false),
            new Placeholder("$56WertAvg",temperature.TLuftAvg,false,false),
            new Placeholder("$56W",temperature.TLuftLetzterGemessenerWert,false,false),
            new Placeholder("$56WMin",temperature.TLuftMin,false,false),
            new Placeholder("$56WMax",temperature.TLuftMax,false,false),
            new Placeholder("$56WAvg",temperature.TLuftAvg,false,false),

            new Placeholder("$56Einheit",temperature.TLuftEinheit,false,false),
            new Placeholder("$56E",temperature.TLuftEinheit,false,false),
            new Placeholder("$56WStart",temperature.TLuftStart,false,false),
            new Placeholder("$56WEnde",temperature.TLuftEnde,false,false),
            new Placeholder("$56WDiff",temperature.TLuftDiff,false,false),

            new Placeholder("$68E",druckAbsolut.PressureUnit,false,false),
            new Placeholder("$68WStart",druckAbsolut.PressureStart,false,false),
            new Placeholder("$68WEnde",druckAbsolut.PressureEnde,false,false),
            new Placeholder("$68W",druckAbsolut.PressureEnde,false,false),
            new Placeholder("$68WDiff",druckAbsolut.PressureDiff,false,false),
            new Placeholder("$68WAvg",druckAbsolut.PressureAvg,false,false),




            new Placeholder("$DruckEinheit", presssure.PressureUnit,false,false),
            new Placeholder("$DruckStart", presssure.PressureStart,false,false),
            new Placeholder("$DruckEnde", presssure.PressureEnde,false,false),
            new Placeholder("$DruckAvg", presssure.PressureAvg,false,false),

            new Placeholder("$70WertStart",presssure.PressureStart,false,false),
            new Placeholder("$70WertEnde",presssure.PressureEnde,false,false),
            new Placeholder("$70WertAvg",presssure.PressureAvg,false,false),

            new Placeholder("$70WStart",presssure.PressureStart,false,false),
            new Placeholder("$70WEnde",presssure.PressureEnde,false,false),
            new Placeholder("$70W",presssure.PressureEnde,false,false),

            new Placeholder("$70WAvg",presssure.PressureAvg,false,false),
            new Placeholder("$70Einheit",presssure.PressureUnit,false,false),
            new Placeholder("$70E",presssure.PressureUnit,false,false),
            new Placeholder("$70WDiff", presssure.PressureDiff,false,false),
             };

            bool generateXlsx = false;
            bool openDocumentAfter = true;
            var useRecentDocx = true;

            // The local shadows the property. With DocxTemplatePath "C:\T" the result is
            // "C:\T\BELAST\"; a DocxTemplatePath ending in a backslash would give a doubled one.
            var templatePath = this.DocxTemplatePath + this.templatePath;

            this.Export2Docx(generateXlsx, openDocumentAfter, useRecentDocx, this.PdfPotocolPath, templatePath, sExceltemplatefile, ReplacePlaceholder, includeGraph);
        }



        private void GetDataPDFBelast(MeasurementContainer Container)
        {
            try
            {
                // Each quantity is picked from the same collection through the same helper, using
                // its PebTestpackage56 dictionary ID cast to int.
                temperature = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, (int)PebTestpackage56.dictionaryIDs.GasTemperature);
                druckAbsolut = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, (int)PebTestpackage56.dictionaryIDs.AbsolutePressure);
                presssure = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, (int)PebTestpackage56.dictionaryIDs.GaugePressure);
            }
            catch (Exception ex)
            {
                // The error is only shown, not rethrown, so the constructor carries on with
                // whatever summaries were assigned before the failure.
                MessageBox.Show(ex.Message + "\n" + ex.ToString(), "GetDataPDFBelast");
            }
        }

    }
}
