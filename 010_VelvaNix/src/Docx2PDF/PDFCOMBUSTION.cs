/*
 * Builds the combustion measurement report. The constructor first reads reference oxygen, maximum
 * CO2 and fuel name from the measurement container. It then turns inherited header fields and many
 * per-code table values into a list of name/value placeholders. Export2Excel later hands that
 * list, the template file name and the graph flag to the inherited Export2Docx, using the
 * VERBRENNUNG template folder. The order matters, because the placeholder list copies O2Ref,
 * CO2Max and Fuelname at the moment it is built. Errors in both data steps are caught and shown in
 * a WPF message box instead of being passed on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace VelvaNix.Docx2PDF
{
    /// <summary>
    /// Construction gathers data and placeholders but does not export anything; callers must invoke
    /// Export2Excel afterwards. Because ReplacePlaceholder is a public settable list, callers may
    /// edit it between construction and export.
    /// </summary>
    public class PDFCOMBUSTION : PDFBase
    {
        /// <summary>
        /// Holds the pressure summary from the last GetDruckOderAnpasszeit call in SetPlatzhalter.
        /// Code 68 is read first and then overwritten by code 70, so after construction this is the
        /// code 70 result.
        /// </summary>
        public PDFHelpers.PressureOrTLuft presssure { get; set; }
        /// <summary>
        /// Reused the same way: SetPlatzhalter assigns the code 54 result and then the code 56
        /// result, so after construction it holds the code 56 summary.
        /// </summary>
        public PDFHelpers.PressureOrTLuft temperature { get; set; }
        /// <summary>
        /// O2Ref, CO2Max and Fuelname are filled by GetDataPDFCOMBUSTION. If its try block throws
        /// before reaching one of them, that property stays null and the matching placeholder
        /// carries null.
        /// </summary>
        public string O2Ref { get; set; }
        public string CO2Max { get; set; }
        public string Fuelname { get; set; }
        /// <summary>
        /// Built once in the constructor, and null if SetPlatzhalter hit an exception. Changing
        /// O2Ref, CO2Max or Fuelname later does not update it unless SetPlatzhalter is called again
        /// and its result is assigned here.
        /// </summary>
        public List<Placeholder> ReplacePlaceholder { get; set; }
        /// <summary>
        /// Only the template file name; Export2Excel passes it to Export2Docx next to the separate
        /// folder path.
        /// </summary>
        public string sExceltemplatefile { get; set; }
        /// <summary>
        /// Set only by the constructor and forwarded unchanged as the last Export2Docx argument.
        /// </summary>
        private bool _includeGraph { get; set; }
        /// <summary>
        /// base(Container) runs before this body, so the inherited fields read by SetPlatzhalter
        /// already hold whatever the base constructor left in them. The body then loads the
        /// combustion data before building placeholders.
        /// </summary>
        public PDFCOMBUSTION(DadexModels.Model.MeasurementContainer Container, string sExceltemplatefile, bool includeGraph) : base(Container)
        {
            //Zwischen den Bericht und dem CSV Protokoll die für Brenner verwendeten Werte abgreifen(Protokoll, O2Ref,CO2Max, FUEL)
            GetDataPDFCOMBUSTION(Container);
            // Must stay after GetDataPDFCOMBUSTION. Swapping the two lines would put null into
            // $Brennstoff, $O2Ref and $CO2Max, because those auto-properties would still be unset.
            ReplacePlaceholder = SetPlatzhalter();// get all palceholders
            // The this. qualifier is required because the parameter has the same name. Without it
            // the parameter would be assigned to itself and the property would stay null.
            this.sExceltemplatefile = sExceltemplatefile;
            _includeGraph = includeGraph;

        }
        /// <summary>
        /// Fill platzhalter in excel template file.Copy template to folder
        /// convert kling file to pdf
        /// </summary>
        public void Export2Excel()
        {
            // These three flags are fixed for every combustion export (false, true, true); what
            // they switch is decided inside Export2Docx.
            bool isavailable = false;
            bool openExplorer = true;
            bool enableGraphFake = true;
            // The folder name already carries a leading and trailing backslash and is appended
            // directly. DocxTemplatePath therefore gives a single separator only when it has no
            // trailing backslash of its own.
            string sExcelTemplate = DocxTemplatePath + "\\VERBRENNUNG\\";
            // ReplacePlaceholder is passed as it stands, so any edits made after construction, or
            // a null from a failed SetPlatzhalter, reach Export2Docx unchanged.
            Export2Docx(isavailable, openExplorer, enableGraphFake, PdfPotocolPath, sExcelTemplate,
                sExceltemplatefile, ReplacePlaceholder, _includeGraph);
        }
        #region private
        /// <summary>
        /// get platzhalters and sets inside the object
        /// </summary>
        public List<Placeholder> SetPlatzhalter()
        {
            // Builds the list in a fixed order: header fields first, then one block per
            // measurement code. The whole body is one try block, so any exception discards every
            // entry gathered so far.
            var ret = new List<Placeholder>();
            try
            {
                // Header placeholders copy the inherited report fields as they are at this call;
                // later changes to those fields are not reflected in the list.
                ret.Add(new Placeholder("$Datum", CurrentDate));
                ret.Add(new Placeholder("$eigeneAdresseFirma", OwnCompanyName));
                // Two-part fields are joined with one space. C# concatenation treats null as
                // empty, so a street "A" with number "12" gives "A 12", a null number gives "A ",
                // and two nulls give a single space.
                ret.Add(new Placeholder("$eigeneAdresseStrasse", OwnAdressStreet + " " + OwnAdressStreetNo));
                ret.Add(new Placeholder("$eigeneAdresseOrt", OwnAdressPostalCode + " " + OwnAdressCity));
                ret.Add(new Placeholder("$ProtokollUeberschrift", ProtokollUeberschrift));
                // $ReportInfo is an alias that carries the same ProtokollUeberschrift text as
                // $ProtokollUeberschrift.
                ret.Add(new Placeholder("$ReportInfo", ProtokollUeberschrift));
                ret.Add(new Placeholder("$Kundennr", CustomerNo));
                ret.Add(new Placeholder("$KundeFirma", CompanyName));
                ret.Add(new Placeholder("$KundeStrasse", CustomerStreet + " " + CustomerStreetNo));
                ret.Add(new Placeholder("$KundeOrt", CustomerPostalCode + " " + CustomerCity));
                ret.Add(new Placeholder("$Anlagenr", SiteNo));
                ret.Add(new Placeholder("$AnlageBezeichnung", SiteName));
                ret.Add(new Placeholder("$AnlageName", SiteFirstname + " " + SiteLastname));
                ret.Add(new Placeholder("$AnlageStrasse", SiteStreet + " " + SiteStreetNo));
                ret.Add(new Placeholder("$AnlageOrt", SitePostalCode + " " + SiteCity));
                ret.Add(new Placeholder("$Messdatum", ProtokollMessdatum));
                ret.Add(new Placeholder("$GeraeteTyp", GeraetTyp));
                ret.Add(new Placeholder("$Seriennr", SerienNr));
                ret.Add(new Placeholder("$Firmwareversion", FirmwareVersion));
                ret.Add(new Placeholder("$Kommentar", Kommentar));
                ret.Add(new Placeholder("$Prüfzeit", Pruefzeit));
                ret.Add(new Placeholder("$Anpasszeit", Anpasszeit));
                // These three values come from GetDataPDFCOMBUSTION rather than from the base
                // class, which is why the constructor calls that method first.
                ret.Add(new Placeholder("$Brennstoff", Fuelname));
                ret.Add(new Placeholder("$O2Ref", O2Ref));
                ret.Add(new Placeholder("$CO2Max", CO2Max));

                //20 O2Mw [...]
                TableValue tmpMessurementValueUnit = new TableValue("", "", "", "");
                // Each block looks up one code, passed as a string, and publishes its formatted
                // value and unit under several names. The same temporary variable is reused, so
                // every Add must stay directly after the lookup it belongs to.
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("20");
                ret.Add(new Placeholder("$O2Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$O2Einheit", tmpMessurementValueUnit.MeasurementUnit));
                // The code-number aliases ($20Wert/$20W and $20Einheit/$20E) carry exactly the
                // same text as the named $O2 entries, so any of these names in a template receives
                // identical output.
                ret.Add(new Placeholder("$20Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$20Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$20W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$20E", tmpMessurementValueUnit.MeasurementUnit));

                //22 CO2Mw [...]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("22");
                // Same pattern for code 22: the named $CO2 pair plus both long and short code
                // aliases, all holding one value and one unit.
                ret.Add(new Placeholder("$CO2Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$CO2Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$22Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$22Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$22W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$22E", tmpMessurementValueUnit.MeasurementUnit));

                //54 TGasMw [°C]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("54");
                ret.Add(new Placeholder("$54Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$54W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$54Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$54E", tmpMessurementValueUnit.MeasurementUnit));

                // A second source for code 54. GetDruckOderAnpasszeit takes the raw table
                // collection and an integer code and returns a summary whose TGas members feed the
                // Diff/Start/Ende/Avg placeholders. Container here is a member reached through
                // this class, not a constructor argument.
                temperature = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 54);
                ret.Add(new Placeholder("$54WDiff", temperature.TGasDiff));
                ret.Add(new Placeholder("$54WStart", temperature.TGasStart));
                ret.Add(new Placeholder("$54WEnde", temperature.TGasEnde));
                ret.Add(new Placeholder("$54WAvg", temperature.TGasAvg));

                //56 TLuftMw [°C]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("56");
                ret.Add(new Placeholder("$56Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$56W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$56Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$56E", tmpMessurementValueUnit.MeasurementUnit));

                // The code 56 result overwrites temperature, and its TLuft members are read rather
                // than TGas, so each block must read the members that match its own code.
                temperature = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 56);
                ret.Add(new Placeholder("$56WDiff", temperature.TLuftDiff));
                ret.Add(new Placeholder("$56WStart", temperature.TLuftStart));
                ret.Add(new Placeholder("$56WEnde", temperature.TLuftEnde));
                ret.Add(new Placeholder("$56WAvg", temperature.TLuftAvg));

                //58 Tkamin [°C]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("58");
                ret.Add(new Placeholder("$58Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$58W", tmpMessurementValueUnit.MeasurementFormatedValue));
                // $58WEnde here is the single looked-up value, not an end value from a series
                // summary as used for codes 54, 56, 68 and 70.
                ret.Add(new Placeholder("$58WEnde", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$58Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$58E", tmpMessurementValueUnit.MeasurementUnit));

                //60 Tkamout [°C]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("60");
                ret.Add(new Placeholder("$60Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$60W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$60WEnde", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$60Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$60E", tmpMessurementValueUnit.MeasurementUnit));

                //62 TGasWT [°C]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("62");
                // Some codes, such as 62, publish only the long Wert/Einheit pair, with no short
                // W/E aliases and no series summary.
                ret.Add(new Placeholder("$62Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$62Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //68 PDruckRel [mbar]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("68");
                ret.Add(new Placeholder("$68Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$68W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$68WEnde", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$68Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$68E", tmpMessurementValueUnit.MeasurementUnit));

                // presssure is overwritten again for code 70 below, so only the code 70 summary
                // remains on the object once this method returns.
                presssure = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 68);
                ret.Add(new Placeholder("$68WDiff", presssure.PressureDiff));
                ret.Add(new Placeholder("$68WStart", presssure.PressureStart));
                ret.Add(new Placeholder("$68WEnde", presssure.PressureEnde));
                ret.Add(new Placeholder("$68WAvg", presssure.PressureAvg));

                //70 PLuftRel [mbar]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("70");
                ret.Add(new Placeholder("$70Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$70W", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$70WEnde", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$70Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$70E", tmpMessurementValueUnit.MeasurementUnit));

                presssure = PDFHelpers.GetDruckOderAnpasszeit(Container.SelectedControl.TableValues.Collection, 70);
                ret.Add(new Placeholder("$70WDiff", presssure.PressureDiff));
                ret.Add(new Placeholder("$70WStart", presssure.PressureStart));
                ret.Add(new Placeholder("$70WEnde", presssure.PressureEnde));
                ret.Add(new Placeholder("$70WAvg", presssure.PressureAvg));

                //74 POEL [mbar]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("74");
                ret.Add(new Placeholder("$74Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$74Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //78 Zug [mbar]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("78");
                ret.Add(new Placeholder("$78Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$78Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //88 Luftzahl
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("88");
                ret.Add(new Placeholder("$88Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$88Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //126 Alarm0 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("126");
                ret.Add(new Placeholder("$126Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$126Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$126Name", tmpMessurementValueUnit.MeasurementName));
                // Each alarm code is paired with a second code looked up right after it: 126 with
                // 216 here, and likewise 130/220, 124/214, 128/218 and 132/222. Only these ten
                // entries add a $...Name placeholder taken from MeasurementName.
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("216");
                ret.Add(new Placeholder("$216Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$216Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$216Name", tmpMessurementValueUnit.MeasurementName));

                //94 Fehler0 Flags	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("94");
                ret.Add(new Placeholder("$94Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$94Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //156 Zustand
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("156");
                ret.Add(new Placeholder("$156Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$156Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //26 NOMw [mg/m3]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("26");
                // NO gets both named aliases ($NOWert, $NOEinheit) and long code aliases ($26Wert,
                // $26Einheit), but no short $26W/$26E forms.
                ret.Add(new Placeholder("$NOWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$NOEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$26Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$26Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //130 Alarm1 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("130");
                ret.Add(new Placeholder("$130Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$130Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$130Name", tmpMessurementValueUnit.MeasurementName));
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("220");
                ret.Add(new Placeholder("$220Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$220Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$220Name", tmpMessurementValueUnit.MeasurementName));

                //98 Fehler1 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("98");
                ret.Add(new Placeholder("$98Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$98Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //160 Zustand1
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("160");
                ret.Add(new Placeholder("$160Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$160Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //30 NOxMw [mg/m3]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("30");
                ret.Add(new Placeholder("$NOxWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$NOxEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$30Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$30Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //24 COMw [mg/m3]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("24");
                ret.Add(new Placeholder("$COWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$COEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$24Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$24Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //92 Fehler Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("92");
                ret.Add(new Placeholder("$92Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$92Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //124 Alarm2 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("124");
                ret.Add(new Placeholder("$124Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$124Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$124Name", tmpMessurementValueUnit.MeasurementName));
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("214");
                ret.Add(new Placeholder("$214Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$214Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$214Name", tmpMessurementValueUnit.MeasurementName));

                //154 Zustand2
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("154");
                ret.Add(new Placeholder("$154Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$154Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //28 NO2Mw [mg/m3]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("28");
                ret.Add(new Placeholder("$28Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$28Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //96 Fehler2 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("96");
                ret.Add(new Placeholder("$96Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$96Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //128 Alarm3 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("128");
                ret.Add(new Placeholder("$128Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$128Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$128Name", tmpMessurementValueUnit.MeasurementName));
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("218");
                ret.Add(new Placeholder("$218Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$218Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$218Name", tmpMessurementValueUnit.MeasurementName));

                //158 Zustand3
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("158");
                ret.Add(new Placeholder("$158Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$158Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //32 SO2Mw [mg/m3]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("32");
                ret.Add(new Placeholder("$32Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$32Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //100 Fehler3 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("100");
                ret.Add(new Placeholder("$100Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$100Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //132 Alarm4 Flags
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("132");
                ret.Add(new Placeholder("$132Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$132Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$132Name", tmpMessurementValueUnit.MeasurementName));
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("222");
                ret.Add(new Placeholder("$222Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$222Einheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$222Name", tmpMessurementValueUnit.MeasurementName));

                //308 N2O [ppm]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("308");
                ret.Add(new Placeholder("$308Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$308Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //362 REST[%]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("362");
                ret.Add(new Placeholder("$362Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$362Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //312 ETA [%]			
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("312");
                // $EtaWert and $312Wert hold the same text; codes 318 ($Gift) and 306 ($Lambda)
                // follow the same pattern of named aliases.
                ret.Add(new Placeholder("$EtaWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$EtaEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$312Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$312Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //316 ETABru [%]	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("316");
                ret.Add(new Placeholder("$316Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$316Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //318 GIF [%] EtaGIF	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("318");
                ret.Add(new Placeholder("$GiftWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$GiftEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$318Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$318Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //306 LAMBDA
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("306");
                ret.Add(new Placeholder("$LambdaWert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$LambdaEinheit", tmpMessurementValueUnit.MeasurementUnit));
                ret.Add(new Placeholder("$306Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$306Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //184 EtaBi
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("184");
                ret.Add(new Placeholder("$184Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$184Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //326 VLAMBDA
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("326");
                ret.Add(new Placeholder("$326Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$326Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //278 L
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("278");
                ret.Add(new Placeholder("$278Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$278Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //186 GIFG [%]
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("186");
                ret.Add(new Placeholder("$186Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$186Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //282 VL
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("282");
                ret.Add(new Placeholder("$282Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$282Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //190 EtaG
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("190");
                ret.Add(new Placeholder("$190Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$190Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //310 LuftFeucht
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("310");
                ret.Add(new Placeholder("$310Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$310Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //320 TEnviGas	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("320");
                ret.Add(new Placeholder("$320Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$320Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //276 FUEL	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("276");
                // $276Wert is the looked-up table value for this code and is filled separately
                // from $Brennstoff, which comes from PDFHelpers.GetFuelname.
                ret.Add(new Placeholder("$276Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$276Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //340 H2Abs	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("340");
                ret.Add(new Placeholder("$340Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$340Einheit", tmpMessurementValueUnit.MeasurementUnit));

                //342 HAir0Abs	
                tmpMessurementValueUnit = GetTableValueAndUnitFromCollection("342");
                ret.Add(new Placeholder("$342Wert", tmpMessurementValueUnit.MeasurementFormatedValue));
                ret.Add(new Placeholder("$342Einheit", tmpMessurementValueUnit.MeasurementUnit));

                // The constructor stores this list in ReplacePlaceholder, and its order follows
                // the Add calls above.
                return ret;
            }
            catch (Exception ex)
            {
                // The dialog blocks until it is dismissed. Null is then returned instead of a
                // partial list, so ReplacePlaceholder becomes null.
                MessageBox.Show("Fehler:" + ex.ToString());
                return null;
            }

        }
        /// <summary>
        /// Reads O2Ref, CO2Max, fuel name and table values from the container
        /// </summary>
        /// <param name="Container"></param>
        public void GetDataPDFCOMBUSTION(DadexModels.Model.MeasurementContainer Container)
        {
            try
            {
                //messungen
                O2Ref = PDFHelpers.GetO2Ref(Container);
                // All three helpers read the same container. If one throws, the rest of the block
                // is skipped and the later properties keep their previous values, which are null
                // on first construction.
                CO2Max = PDFHelpers.GetCO2Max(Container);
                Fuelname = PDFHelpers.GetFuelname(Container);
                // This runs after the three helpers, so a failure in any of them skips this call
                // as well.
                GetTablevaluesFromContainer(Container.SelectedControl.TableValues.Collection);
            }
            catch (Exception ex)
            {
                // The error is shown with both the message and the full exception text and is then
                // swallowed. The constructor continues and builds placeholders from whatever was
                // set.
                MessageBox.Show("Fehler in GetDataPDFVerbrennng\n\n" + ex.Message + "\n\n" + ex.ToString());
            }
        }
        #endregion private

    }
}
