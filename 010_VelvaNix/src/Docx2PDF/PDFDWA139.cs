/*
 * Produces the DWA139 report in one step. The constructor reads series summaries for codes 56, 68
 * and 70 from the selected control's table values. It then builds a local placeholder list from
 * inherited header fields plus those summaries, and immediately calls Export2Docx with the DWA139
 * template folder. Constructing the object is therefore the export, and no placeholder list is
 * kept on the instance for later editing.
 */
using System;
using System.Collections.Generic;
using DadexModels.Model;
using System.Windows;
using VelvaNix;

namespace VelvaNix.Docx2PDF
{
    public class PDFDWA139 : PDFBase
    {
        /// <summary>
        /// All three are set by GetData4PDFDAW139: druck holds code 70, druckAbsolut holds code 68,
        /// and temperatur holds code 56.
        /// </summary>
        public PDFHelpers.PressureOrTLuft druck { get; set; }
        public PDFHelpers.PressureOrTLuft druckAbsolut { get; set; }
        public PDFHelpers.PressureOrTLuft temperatur { get; set; }

        /// <summary>
        /// Data must be loaded first, because every measurement placeholder below reads temperatur,
        /// druckAbsolut or druck.
        /// </summary>
        public PDFDWA139(MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container)
        {
            //get all placeholsder
            GetData4PDFDAW139(Container);
            List<Placeholder> replacePlaceholder = new List<Placeholder>();
            replacePlaceholder.Add(new Placeholder("$Datum", CurrentDate));
            replacePlaceholder.Add(new Placeholder("$eigeneAdresseFirma", OwnCompanyName));
            replacePlaceholder.Add(new Placeholder("$eigeneAdresseStrasse", OwnAdressStreet + " " + OwnAdressStreetNo));
            replacePlaceholder.Add(new Placeholder("$eigeneAdresseOrt", OwnAdressPostalCode + " " + OwnAdressCity));
            replacePlaceholder.Add(new Placeholder("$ProtokollUeberschrift", ProtokollUeberschrift));
            replacePlaceholder.Add(new Placeholder("$ReportInfo", ProtokollUeberschrift));
            replacePlaceholder.Add(new Placeholder("$Kundennr", CustomerNo));
            replacePlaceholder.Add(new Placeholder("$KundeFirma", CompanyName));
            replacePlaceholder.Add(new Placeholder("$KundeStrasse", CustomerStreet + " " + CustomerStreetNo));
            replacePlaceholder.Add(new Placeholder("$KundeOrt", CustomerPostalCode + " " + CustomerCity));
            replacePlaceholder.Add(new Placeholder("$Anlagenr", SiteNo));
            replacePlaceholder.Add(new Placeholder("$AnlageBezeichnung", SiteName));
            replacePlaceholder.Add(new Placeholder("$AnlageName", SiteFirstname + " " + SiteLastname));
            replacePlaceholder.Add(new Placeholder("$AnlageStrasse", SiteStreet + " " + SiteStreetNo));
            replacePlaceholder.Add(new Placeholder("$AnlageOrt", SitePostalCode + " " + SiteCity));
            replacePlaceholder.Add(new Placeholder("$Messdatum", ProtokollMessdatum));
            replacePlaceholder.Add(new Placeholder("$GeraeteTyp", GeraetTyp));
            // $Medium appears in this report's header list but not in the combustion report's
            // list.
            replacePlaceholder.Add(new Placeholder("$Medium", Medium));
            replacePlaceholder.Add(new Placeholder("$Seriennr", SerienNr));
            replacePlaceholder.Add(new Placeholder("$Firmwareversion", FirmwareVersion));
            replacePlaceholder.Add(new Placeholder("$Kommentar", Kommentar));
            replacePlaceholder.Add(new Placeholder("$Prüfzeit", Pruefzeit));
            replacePlaceholder.Add(new Placeholder("$Anpasszeit", Anpasszeit));

            //56 TLuftMw [°C]
            replacePlaceholder.Add(new Placeholder("$56Einheit", temperatur.TLuftEinheit));
            replacePlaceholder.Add(new Placeholder("$56E", temperatur.TLuftEinheit));
            replacePlaceholder.Add(new Placeholder("$56WertMin", temperatur.TLuftMin));
            replacePlaceholder.Add(new Placeholder("$56WMin", temperatur.TLuftMin));
            replacePlaceholder.Add(new Placeholder("$56WertMax", temperatur.TLuftMax));
            replacePlaceholder.Add(new Placeholder("$56WMax", temperatur.TLuftMax));
            replacePlaceholder.Add(new Placeholder("$56WertAvg", temperatur.TLuftAvg));
            replacePlaceholder.Add(new Placeholder("$56WAvg", temperatur.TLuftAvg));
            replacePlaceholder.Add(new Placeholder("$56WertStart", temperatur.TLuftStart));
            replacePlaceholder.Add(new Placeholder("$56WStart", temperatur.TLuftStart));
            replacePlaceholder.Add(new Placeholder("$56WertEnde", temperatur.TLuftEnde));
            replacePlaceholder.Add(new Placeholder("$56WEnde", temperatur.TLuftEnde));
            // $56W here is the series end value, the same text as $56WEnde and $56WertEnde.
            replacePlaceholder.Add(new Placeholder("$56W", temperatur.TLuftEnde));
            replacePlaceholder.Add(new Placeholder("$56WDiff", temperatur.TLuftDiff));

            //68 PDruckRel [mbar]
            replacePlaceholder.Add(new Placeholder("$68E", druckAbsolut.PressureUnit));
            replacePlaceholder.Add(new Placeholder("$68WStart", druckAbsolut.PressureStart));
            replacePlaceholder.Add(new Placeholder("$68WEnde", druckAbsolut.PressureEnde));
            // $68W repeats the end value held by $68WEnde.
            replacePlaceholder.Add(new Placeholder("$68W", druckAbsolut.PressureEnde));
            replacePlaceholder.Add(new Placeholder("$68WDiff", druckAbsolut.PressureDiff));
            replacePlaceholder.Add(new Placeholder("$68WAvg", druckAbsolut.PressureAvg));

            //70 PLuftRel [mbar]
            replacePlaceholder.Add(new Placeholder("$70Einheit", druck.PressureUnit));
            replacePlaceholder.Add(new Placeholder("$70E", druck.PressureUnit));
            replacePlaceholder.Add(new Placeholder("$70WertStart", druck.PressureStart));
            replacePlaceholder.Add(new Placeholder("$70WStart", druck.PressureStart));
            replacePlaceholder.Add(new Placeholder("$70WertEnde", druck.PressureEnde));
            replacePlaceholder.Add(new Placeholder("$70WEnde", druck.PressureEnde));
            replacePlaceholder.Add(new Placeholder("$70WertAvg", druck.PressureAvg));
            replacePlaceholder.Add(new Placeholder("$70WAvg", druck.PressureAvg));
            replacePlaceholder.Add(new Placeholder("$70WDiff", druck.PressureDiff));
            
            // These are the same fixed flag values as in the combustion export (false, true,
            // true).
            bool isavailable = false;
            bool openExplorer = true;
            bool enableGraphFake = true;
            // The folder name carries its own backslashes and is appended to DocxTemplatePath
            // unchanged.
            string sExcelTemplate = DocxTemplatePath + "\\DWA139\\";
            // sExceltemplatefile and includeGraph are the constructor arguments, used directly
            // rather than stored on the instance.
            Export2Docx(isavailable, openExplorer, enableGraphFake, PdfPotocolPath, sExcelTemplate,
                sExceltemplatefile, replacePlaceholder, includeGraph);

        }

        #region private
        /// <summary>
        /// Reads temperature and pressure values from the container
        /// </summary>
        /// <param name="Container"></param>
        private void GetData4PDFDAW139(MeasurementContainer Container)
        {
            try
            {
                // All three lookups use the same collection with integer codes. If one throws, the
                // later ones are skipped and their fields keep their previous values, while the
                // constructor carries on.
                temperatur = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 56);
                druckAbsolut = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 68);
                druck = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 70);
            }
            catch(Exception e)
            {
                // The caption names the method. After the dialog is dismissed, control returns to
                // the constructor, which builds the list and exports regardless.
                MessageBox.Show(e.Message + "\n" + e.ToString(), "GetData4PDFDWA139");
            }
        }
        #endregion

    }
}
