/*
 * Builds a usage-test report from the readings of the container's selected control. It loads those
 * readings into PressureOrTLuft properties, maps them and the inherited address and protocol
 * fields onto named template placeholders, and passes the list to Export2Docx along with the
 * template folder. The constructor drives everything, and it must read the data before it builds
 * the list, because each placeholder reads a property that GetDataPDFGebrauch fills. Many values
 * are sent under more than one placeholder name, so a template can use either the descriptive tag
 * or the numbered tag for the same reading.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DadexModels.Model;
using static VelvaNix.Docx2PDF.PDFHelpers;

namespace VelvaNix.Docx2PDF
{
    public class PDFGEBRAUCH : PDFBase
    {
        /// <summary>
        /// Each reading carries several unit and value fields. Which of them are used depends on
        /// the identifier it was loaded with: druck uses the pressure fields, temperature the TLuft
        /// fields, leckrate the Leckrate fields.
        /// </summary>
        public PressureOrTLuft druck { get; set; }
        public PressureOrTLuft druckAbsolut { get; set; }
        public PressureOrTLuft betriebsdruck { get; set; }
        public PressureOrTLuft volumenexakt { get; set; }
        public PressureOrTLuft volumenMin { get; set; }
        public PressureOrTLuft volumenMax { get; set; }
        public PressureOrTLuft leckrate { get; set; }
        public PressureOrTLuft presssure { get; set; }
        public PressureOrTLuft temperature { get; set; }
        /// <summary>
        /// This relative folder is appended to DocxTemplatePath. It is virtual so that a derived
        /// report can point at another template folder. For example, "Templates" plus "\GEBRAUCH\"
        /// gives "Templates\GEBRAUCH\".
        /// </summary>
        public virtual string templatePath { get; set; } = @"\GEBRAUCH\";

        public PDFGEBRAUCH(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container)
        {
            // This call must come first, because every placeholder below dereferences a property
            // it assigns.
            GetDataPDFGebrauch(Container);
            List<Placeholder> pH = new List<Placeholder>();
            // Each placeholder name is a tag to replace in the template. Address lines join street
            // and number, or postal code and city, with a single space, so "Main" and "5" become
            // "Main 5".
            pH.Add(new Placeholder("$Datum", CurrentDate));
            pH.Add(new Placeholder("$eigeneAdresseFirma", OwnCompanyName));
            pH.Add(new Placeholder("$eigeneAdresseStrasse", OwnAdressStreet + " " + OwnAdressStreetNo));
            pH.Add(new Placeholder("$eigeneAdresseOrt", OwnAdressPostalCode + " " + OwnAdressCity));
            pH.Add(new Placeholder("$ProtokollUeberschrift", ProtokollUeberschrift));
            // The heading is sent twice, under $ProtokollUeberschrift and under $ReportInfo.
            pH.Add(new Placeholder("$ReportInfo", ProtokollUeberschrift));
            pH.Add(new Placeholder("$Kundennr", CustomerNo));
            pH.Add(new Placeholder("$KundeFirma", CompanyName));
            pH.Add(new Placeholder("$KundeStrasse", CustomerStreet + " " + CustomerStreetNo));
            pH.Add(new Placeholder("$KundeOrt", CustomerPostalCode + " " + CustomerCity));
            pH.Add(new Placeholder("$Anlagenr", SiteNo));
            pH.Add(new Placeholder("$AnlageBezeichnung", SiteName));
            pH.Add(new Placeholder("$AnlageName", SiteFirstname + " " + SiteLastname));
            pH.Add(new Placeholder("$AnlageStrasse", SiteStreet + " " + SiteStreetNo));
            pH.Add(new Placeholder("$AnlageOrt", SitePostalCode + " " + SiteCity));
            pH.Add(new Placeholder("$Messdatum", ProtokollMessdatum));
            pH.Add(new Placeholder("$GeraeteTyp", GeraetTyp));
            pH.Add(new Placeholder("$Medium", Medium));
            pH.Add(new Placeholder("$Seriennr", SerienNr));
            pH.Add(new Placeholder("$Firmwareversion", FirmwareVersion));
            pH.Add(new Placeholder("$Kommentar", Kommentar));
            // Pairs such as $Prüfzeit and $346Wert carry the same value, so either tag in the
            // template resolves to it.
            pH.Add(new Placeholder("$Prüfzeit", Pruefzeit));
            pH.Add(new Placeholder("$346Wert", Pruefzeit));
            pH.Add(new Placeholder("$Anpasszeit", Anpasszeit));
            pH.Add(new Placeholder("$348Wert", Anpasszeit));
            pH.Add(new Placeholder("$Betriebsdruckeinheit", betriebsdruck.BetriebsdruckEinheit));
            pH.Add(new Placeholder("$Betriebsdruck", betriebsdruck.Betriebsdruck));
            pH.Add(new Placeholder("$356Einheit", betriebsdruck.BetriebsdruckEinheit));
            pH.Add(new Placeholder("$356Wert", betriebsdruck.Betriebsdruck));
            pH.Add(new Placeholder("$VolEinheit", volumenexakt.VolumenExaktEinheit));
            pH.Add(new Placeholder("$VolWert", volumenexakt.VolumenExakt));
            pH.Add(new Placeholder("$350Einheit", volumenexakt.VolumenExaktEinheit));
            pH.Add(new Placeholder("$350Wert", volumenexakt.VolumenExakt));
            pH.Add(new Placeholder("$352E", volumenMin.VolumenMinEinheit));
            pH.Add(new Placeholder("$352W", volumenMin.VolumenMin));
            pH.Add(new Placeholder("$354E", volumenMax.VolumenMaxEinheit));
            pH.Add(new Placeholder("$354W", volumenMax.VolumenMax));
            pH.Add(new Placeholder("$LeckEinheit", leckrate.LeckrateEinheit));
            pH.Add(new Placeholder("$LeckWert", leckrate.Leckrate));
            pH.Add(new Placeholder("$358Einheit", leckrate.LeckrateEinheit));
            pH.Add(new Placeholder("$358Wert", leckrate.Leckrate));
            // Temperature is exposed under three naming schemes ($Temp..., $56Wert... and
            // $56W...), all with the same minimum, maximum and average.
            pH.Add(new Placeholder("$TempEinheit", temperature.TLuftEinheit));
            pH.Add(new Placeholder("$TempMin", temperature.TLuftMin));
            pH.Add(new Placeholder("$TempMax", temperature.TLuftMax));
            pH.Add(new Placeholder("$TempAvg", temperature.TLuftAvg));
            pH.Add(new Placeholder("$56WertMin", temperature.TLuftMin));
            pH.Add(new Placeholder("$56WertMax", temperature.TLuftMax));
            pH.Add(new Placeholder("$56WertAvg", temperature.TLuftAvg));
            pH.Add(new Placeholder("$56WMin", temperature.TLuftMin));
            pH.Add(new Placeholder("$56WMax", temperature.TLuftMax));
            pH.Add(new Placeholder("$56WAvg", temperature.TLuftAvg));
            pH.Add(new Placeholder("$56Einheit", temperature.TLuftEinheit));
            pH.Add(new Placeholder("$56E", temperature.TLuftEinheit));
            pH.Add(new Placeholder("$56WStart", temperature.TLuftStart));
            pH.Add(new Placeholder("$56WEnde", temperature.TLuftEnde));
            // $56W takes the end value, the same as $56WEnde.
            pH.Add(new Placeholder("$56W", temperature.TLuftEnde));
            pH.Add(new Placeholder("$56WDiff", temperature.TLuftDiff));
            pH.Add(new Placeholder("$68E", druckAbsolut.PressureUnit));
            pH.Add(new Placeholder("$68WStart", druckAbsolut.PressureStart));
            pH.Add(new Placeholder("$68WEnde", druckAbsolut.PressureEnde));
            // $68W likewise repeats the end value of druckAbsolut, and $70... tags below do the
            // same for druck.
            pH.Add(new Placeholder("$68W", druckAbsolut.PressureEnde));
            pH.Add(new Placeholder("$68WDiff", druckAbsolut.PressureDiff));
            pH.Add(new Placeholder("$68WAvg", druckAbsolut.PressureAvg));
            pH.Add(new Placeholder("$DruckEinheit", druck.PressureUnit));
            pH.Add(new Placeholder("$DruckStart", druck.PressureStart));
            pH.Add(new Placeholder("$DruckEnde", druck.PressureEnde));
            pH.Add(new Placeholder("$DruckAvg", druck.PressureAvg));
            pH.Add(new Placeholder("$70Einheit", druck.PressureUnit));
            pH.Add(new Placeholder("$70WertStart", druck.PressureStart));
            pH.Add(new Placeholder("$70WertEnde", druck.PressureEnde));
            pH.Add(new Placeholder("$70WertAvg", druck.PressureAvg));
            pH.Add(new Placeholder("$70E", druck.PressureUnit));
            pH.Add(new Placeholder("$70WStart", druck.PressureStart));
            pH.Add(new Placeholder("$70WEnde", druck.PressureEnde));
            pH.Add(new Placeholder("$70WAvg", druck.PressureAvg));
            pH.Add(new Placeholder("$70WDiff", druck.PressureDiff));
            // These fixed flags are passed to Export2Docx in this order, followed by the output
            // path, the template folder, the Excel template file, the placeholder list and the
            // graph switch.
            bool pdfOut = false;
            bool openPDF = true;
            bool keepDocx = true;
            // The two parts are joined by plain concatenation, with no separator inserted between
            // them.
            string docxTemplateInPath = DocxTemplatePath + templatePath;
            Export2Docx(pdfOut, openPDF, keepDocx, PdfPotocolPath, docxTemplateInPath, sExceltemplatefile, pH, includeGraph);
        }

        /// <summary>
        /// Fills the PressureOrTLuft properties from the selected control's table rows. Each
        /// GetDruckOderAnpasszeit call selects rows by the numeric identifier it is given, and the
        /// placeholder tags reuse those numbers: 68 for druckAbsolut, 70 for druck, 356 for
        /// betriebsdruck, 56 for temperature.
        /// </summary>
        private void GetDataPDFGebrauch(MeasurementContainer Container)
        {
            try
            {
                // This processes the same collection before the lookups that go by identifier.
                GetTablevaluesFromContainer(Container.SelectedControl.TableValues.Collection);
                druckAbsolut = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 68);
                druck = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 70);
                betriebsdruck = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 356);
                volumenexakt = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 350);
                volumenMin = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 352);
                volumenMax = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 354);
                leckrate = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 358);
                // presssure is read with identifier 70, the same as druck.
                presssure = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 70);
                temperature = GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 56);
            }
            catch (Exception e)
            {
                // Any exception from the lookups is shown in a message box titled
                // GetDataPDFGebrauch and is not rethrown. Properties assigned before the failure
                // keep their values.
                MessageBox.Show($"{e.Message}\n{e}", "GetDataPDFGebrauch");
            }
        }
    }
}
