/*
 * Holds the PDF module's settings and the helpers shared by the DOCX-to-PDF exporters.
 * ReadSettingsFromINI should run first. It calls GetPaths, which sets the template, output,
 * temp-image and logo paths, creates the folders and unpacks the embedded .docx templates. It then
 * loads the feature flags from appSettings. CreatePDFperDOCX picks an exporter class from the
 * runtime type of the container's selected control and passes it the container and the template
 * path. The other static members turn measured values and fuel data into display strings, swap
 * placeholder text for Word checkboxes, and support debug message boxes and logging.
 */
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using VelvaNix.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.Docx2PDF
{
    public static class PDFHelpers
    {
        /// <summary>
        /// Feature switches shared by the whole module. ReadSettingsFromINI fills them from
        /// appSettings, using a built-in default when a key is missing; until then they hold false
        /// or 0.
        /// </summary>
        public static bool AllowDocxTempaltes { get; set; }
        public static bool AllowSignaturePad { get; set; }
        public static bool AllowFingerInput { get; set; }
        public static bool AllowPDFBatchCreation { get; set; }
        public static bool UseOxyplotToFitImageInTextbox { get; set; }
        public static bool CreateDOCXFiles { get; set; }
        public static bool PrintPDFFile { get; set; }
        /// <summary>
        /// Defaults to 96 when the ResolutionDPI key is absent. int.Parse throws on a non-integer
        /// value, and the catch in ReadSettingsFromINI handles that.
        /// </summary>
        public static int ResolutionDPI { get; set; }
        public static bool SkipHelpfile { get; set; }
        public static bool InsertCheckboxenInPDF { get; set; }

        /// <summary>
        /// GetPaths sets these folder and file paths from the UI language and the database path.
        /// They stay null until it has run.
        /// </summary>
        public static string PathDocxTemplates { get; set; }
        public static string PathPdfProtocols { get; set; }
        public static string PathTempPNGs { get; set; }
        public static string PathLogo { get; set; }
        public static bool IncludeSignature { get; set; }


        /// <summary>
        /// FirstRun is only passed on to GetPaths. Any exception from GetPaths happens outside the
        /// try below and reaches the caller.
        /// </summary>
        public static void ReadSettingsFromINI(bool FirstRun)
        {
            GetPaths(FirstRun); // get all customziable paths to work with 

            #region read settings if docx2pdf version


            try
            {
                // bool.Parse accepts only "true" or "false" (case-insensitive, surrounding
                // whitespace allowed). Any other text throws, and the assignments after the
                // failing one are skipped. Those properties keep their previous values.
                AllowDocxTempaltes = bool.Parse(ConfigurationManager.AppSettings["AllowDocxTempaltes"] ?? "true");
                AllowSignaturePad = bool.Parse(ConfigurationManager.AppSettings["AllowSignaturePad"] ?? "true");
                AllowFingerInput = bool.Parse(ConfigurationManager.AppSettings["AllowFingerInput"] ?? "false");
                AllowPDFBatchCreation = bool.Parse(ConfigurationManager.AppSettings["AllowPDFBatchCreation"] ?? "true");
                UseOxyplotToFitImageInTextbox = bool.Parse(ConfigurationManager.AppSettings["UseOxyplotToFitImageInTextbox"] ?? "false");
                CreateDOCXFiles = bool.Parse(ConfigurationManager.AppSettings["CreateDOCXFiles"] ?? "true");
                PrintPDFFile = bool.Parse(ConfigurationManager.AppSettings["PrintPDFFile"] ?? "false");
                ResolutionDPI = int.Parse(ConfigurationManager.AppSettings["ResolutionDPI"] ?? "96");
                SkipHelpfile = bool.Parse(ConfigurationManager.AppSettings["SkipHelpfile"] ?? "false");
                InsertCheckboxenInPDF = bool.Parse(ConfigurationManager.AppSettings["InsertCheckboxenInPDF"] ?? "false");

                // These three MarkerHelper values are read from the keys IsCalvozoMode,
                // MarkerBasicViewKey and MarkerAdvancedViewKey. When a key is absent, the defaults
                // false, "b" and "m" apply.
                MarkerHelper.IsDuotecMode = bool.Parse(ConfigurationManager.AppSettings["IsCalvozoMode"] ?? "false");
                MarkerHelper.MarkerBasicViewKey = ConfigurationManager.AppSettings["MarkerBasicViewKey"] ?? "b";
                MarkerHelper.MarkerAdvanceViewKey = ConfigurationManager.AppSettings["MarkerAdvancedViewKey"] ?? "m";

                // A signature pad enabled in the config is turned off again here when no stylus
                // device is found. A configured false is never turned on.
                if (AllowSignaturePad)
                {
                    AllowSignaturePad = HasTouchInput();
                }
            }
            catch (Exception pdfr)
            {
                // The error is shown to the user and not rethrown, so the caller carries on with
                // whatever settings were loaded before the failure.
                MessageBox.Show("Fehler in ReadSettingsFromINI()\n" + pdfr.Message);
            }


            #endregion

        }

        /// <summary>
        /// Returns true as soon as one WPF tablet device reports the Stylus type. A machine with
        /// only Touch-type devices, or none at all, returns false.
        /// </summary>
        public static bool HasTouchInput()
        {
            foreach (TabletDevice td in Tablet.TabletDevices)
            {
                if (td.Type == TabletDeviceType.Stylus)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type of container.SelectedControl. The first matching branch
        /// wins, and each branch creates a single exporter. For the combustion, free, flow,
        /// general, pressure, strength and temperature types, Export2Excel is then called on that
        /// same object. The other branches only call the constructor.
        /// </summary>
        public static void CreatePDFperDOCX(DadexModels.Model.MeasurementContainer container, string DocxTemplatefile, bool includeGraph)
        {
            #region DebugWarning
            // The debug message boxes appear only when isDebugMode finds "DEBUG" in the executable
            // path.
            if (isDebugMode()) MessageBox.Show("PDF mit folgender DOCX Vorlage erstellen: " + DocxTemplatefile);
            #endregion

            // A null container is treated as a Modbus protocol and rejected with a message.
            // Nothing is created in that case.
            if (container != null)
            {
                // The DWA and ATV wastewater controls share the PDFDWA139 exporter, so both use
                // the same template handling.
                if (container.SelectedControl is CommandCommunication.SelectedControl.MeasAbwasserDWAControl ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasAbwasserATVControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasAbwasserDWAControl");
                    PDFDWA139 pDFDWA139 = new PDFDWA139(container, DocxTemplatefile, includeGraph);

                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTRGIBelastPruefControl ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasTRWIBelDN100Control ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasTRWIBelDN50Control ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasKunstoffrohreControl ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasPressverbindControl ||
                    container.SelectedControl is CommandCommunication.SelectedControl.MeasMetallverbindControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasTRGIBelastPruefControl");
                    PDFBELAST PDFBELAST = new PDFBELAST(container, DocxTemplatefile, includeGraph);
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTRGIGebrauchPruefControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasTRGIGebrauchPrüfControl");
                    PDFGEBRAUCH PDFGEBRAUCH = new PDFGEBRAUCH(container, DocxTemplatefile, includeGraph);
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.Meas4PaTestControl)
                {
                    if (isDebugMode()) MessageBox.Show("Meas4PaTestControl");
                    PDF4PA PDF4PA = new PDF4PA(container, DocxTemplatefile, includeGraph);
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasCombustionControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasCombustionControl");
                    PDFCOMBUSTION PDFCOMBUSTION = new PDFCOMBUSTION(container, DocxTemplatefile, includeGraph);
                    PDFCOMBUSTION.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasFree3Control)
                {
                    if (isDebugMode()) MessageBox.Show("MeasFree3Control");
                    PDFFREE3 PDFFREE3 = new PDFFREE3(container, DocxTemplatefile, includeGraph);
                    PDFFREE3.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasFlowControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasFlowControl");
                    PDFFLOW PDFFLOW = new PDFFLOW(container, DocxTemplatefile, includeGraph);
                    PDFFLOW.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasAllgMeasControl)
                {
                    if (isDebugMode()) MessageBox.Show("MeasAllgMeasControl");
                    PDFALLGEMEIN PDFALLGEMEIN = new PDFALLGEMEIN(container, DocxTemplatefile, includeGraph);
                    PDFALLGEMEIN.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTRGIDichtPruefControl
                    || container.SelectedControl is CommandCommunication.SelectedControl.MeasTRFDichtControl
                    || container.MeasureControl.ControlsID == "MeasTRWIDichtPruef")
                {
                    if (isDebugMode()) MessageBox.Show("MeasTRGIDichtPruefControl");
                    PDFDICHT PDFDICHT = new PDFDICHT(container, DocxTemplatefile, includeGraph);
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTRGILeitPruefControl)
                {
                    PDFLEITUNG PDFLEITUNG = new PDFLEITUNG(container, DocxTemplatefile, includeGraph);
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasDiffPressControl
                    || container.SelectedControl is CommandCommunication.SelectedControl.MeasDruckPruefControl)
                {
                    PDFDRUCK PDFDRUCK = new PDFDRUCK(container, DocxTemplatefile, includeGraph);
                    PDFDRUCK.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTRFFestControl)
                {
                    PDFFEST PDFFEST = new PDFFEST(container, DocxTemplatefile, includeGraph);
                    PDFFEST.Export2Excel();
                }
                else if (container.SelectedControl is CommandCommunication.SelectedControl.MeasTemperatureControl)
                {
                    PDFTEMP PDFTEMP = new PDFTEMP(container, DocxTemplatefile, includeGraph);
                    PDFTEMP.Export2Excel();
                }
                else
                {
                    MessageBox.Show("Das gewähle Protokoll (" + container.SelectedControl.GetType().Name + ") wird aktuell noch nicht unterstützt");
                }
            }
            else
            {
                MessageBox.Show("Modbus Protokolle werden aktuell nicht unterstützt");
            }
        }

        /// <summary>
        /// Flat set of preformatted strings for report fields. GetDruckOderAnpasszeit fills one
        /// field group per call and leaves every other field at "n/a".
        /// </summary>
        public struct PressureOrTLuft
        {
            public string PressureStart;
            public string PressureEnde;
            public string PressureDiff;
            public string PressureAvg;
            public string PressureLetzterGemessenerWert;
            public string PressureUnit;

            public string TLuftStart;
            public string TLuftEnde;
            public string TLuftDiff;
            public string TLuftMin;
            public string TLuftMax;
            public string TLuftAvg;
            public string TLuftLetzterGemessenerWert;
            public string TLuftEinheit;

            public string TGasStart;
            public string TGasEnde;
            public string TGasDiff;
            public string TGasAvg;
            public string TGasEinheit;

            public string Betriebsdruck;
            public string BetriebsdruckEinheit;

            public string VolumenExakt;
            public string VolumenExaktEinheit;
            public string VolumenMin;
            public string VolumenMinEinheit;
            public string VolumenMax;
            public string VolumenMaxEinheit;

            public string Leckrate;
            public string LeckrateEinheit;
        }

        /// <summary>
        /// Finds the first entry in collection whose ValueID equals iMeasureID and fills the field
        /// group for that ID. Example: with ID 56 the TLuft start, end, diff, min, max, average,
        /// last value and unit are filled, and all other fields stay "n/a". A caller that needs
        /// several groups must call once per ID.
        /// </summary>
        public static PressureOrTLuft GetDruckOderAnpasszeit(ObservableCollection<CommandCommunication.Interface.IMeasureValue> collection, int iMeasureID)
        {
            // C# requires every field of a local struct to be assigned before the struct is
            // returned. Setting them all to "n/a" also gives the output for IDs that are not
            // found.
            PressureOrTLuft toret;
            toret.PressureAvg = "n/a";
            toret.PressureStart = "n/a";
            toret.PressureEnde = "n/a";
            toret.PressureDiff = "n/a";
            toret.PressureLetzterGemessenerWert = "n/a";
            toret.PressureUnit = "n/a";

            toret.TLuftStart = "n/a";
            toret.TLuftEnde = "n/a";
            toret.TLuftDiff = "n/a";
            toret.TLuftAvg = "n/a";
            toret.TLuftMin = "n/a";
            toret.TLuftMax = "n/a";
            toret.TLuftLetzterGemessenerWert = "n/a";
            toret.TLuftEinheit = "n/a";

            toret.TGasStart = "n/a";
            toret.TGasEnde = "n/a";
            toret.TGasDiff = "n/a";
            toret.TGasAvg = "n/a";
            toret.TGasEinheit = "n/a";

            toret.Betriebsdruck = "n/a";
            toret.BetriebsdruckEinheit = "n/a";

            toret.VolumenExakt = "n/a";
            toret.VolumenExaktEinheit = "n/a";
            toret.VolumenMin = "n/a";
            toret.VolumenMinEinheit = "n/a";
            toret.VolumenMax = "n/a";
            toret.VolumenMaxEinheit = "n/a";

            toret.Leckrate = "n/a";
            toret.LeckrateEinheit = "n/a";

            // Druck ID = 68
            // Zeit ID = 70
            foreach (var item in collection)
            {
                if (item.ValueID == iMeasureID)
                {
                    #region Anpasszeit Druck/Zeit
                    // IDs 68 and 70 both fill the Pressure fields. Start and end are the first and
                    // last entries of GetValueList, so LINQ First/Last throw on an empty list.
                    if (iMeasureID == 68 || iMeasureID == 70)
                    {
                        toret.PressureStart = item.GetFormatedValue(item.GetValueList.First().Value);
                        toret.PressureEnde = item.GetFormatedValue(item.GetValueList.Last().Value);
                        toret.PressureDiff = item.FormatedDiffValue;
                        toret.PressureAvg = item.GetFormatedValue(item.AvgValue);
                        toret.PressureLetzterGemessenerWert = item.FormatedValue;
                        toret.PressureUnit = item.Unit;

                        return toret;
                    }
                    #endregion

                    #region T-Gas
                    // ID 54 fills the TGas group. It uses the same first/last/diff/average
                    // formatting as the pressure branch but has no last-value field.
                    if (iMeasureID == 54)
                    {
                        toret.TGasStart = item.GetFormatedValue(item.GetValueList.First().Value);
                        toret.TGasEnde = item.GetFormatedValue(item.GetValueList.Last().Value);
                        toret.TGasDiff = item.FormatedDiffValue;
                        toret.TGasAvg = item.GetFormatedValue(item.AvgValue);
                        toret.TGasEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region T-Luft
                    // ID 56 is the only branch that also reports min and max, each formatted
                    // through the item's own GetFormatedValue.
                    if (iMeasureID == 56)
                    {
                        toret.TLuftStart = item.GetFormatedValue(item.GetValueList.First().Value);
                        toret.TLuftEnde = item.GetFormatedValue(item.GetValueList.Last().Value);
                        toret.TLuftDiff = item.FormatedDiffValue;
                        toret.TLuftMin = item.GetFormatedValue(item.MinValue);
                        toret.TLuftMax = item.GetFormatedValue(item.MaxValue);
                        toret.TLuftAvg = item.GetFormatedValue(item.AvgValue);
                        toret.TLuftLetzterGemessenerWert = item.FormatedValue;
                        toret.TLuftEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region Volumen exakt
                    // IDs 350 to 358 copy only the current formatted value and the unit. No series
                    // statistics are read for them.
                    if (iMeasureID == 350)
                    {
                        toret.VolumenExakt = item.FormatedValue;
                        toret.VolumenExaktEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region Volumen min
                    if (iMeasureID == 352)
                    {
                        toret.VolumenMin = item.FormatedValue;
                        toret.VolumenMinEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region Volumen max
                    if (iMeasureID == 354)
                    {
                        toret.VolumenMax = item.FormatedValue;
                        toret.VolumenMaxEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region Betriebsdruck
                    if (iMeasureID == 356)
                    {
                        toret.Betriebsdruck = item.FormatedValue;
                        toret.BetriebsdruckEinheit = item.Unit;
                        return toret;
                    }
                    #endregion

                    #region Leckrate
                    if (iMeasureID == 358)
                    {
                        toret.Leckrate = item.FormatedValue;
                        toret.LeckrateEinheit = item.Unit;
                        return toret;
                    }
                    #endregion


                }

            }
            return toret;
        }

        /// <summary>
        /// Returns the .docx files directly inside sTemplatePath, without subfolders. A missing
        /// folder gives an empty array instead of an exception, so callers can enumerate the result
        /// without a null check.
        /// </summary>
        public static FileInfo[] GetExceltemplatefiles(string sTemplatePath)
        {
            if (Directory.Exists(sTemplatePath))
            {
                DirectoryInfo folder = new DirectoryInfo(sTemplatePath);
                FileInfo[] files = folder.GetFiles("*.docx");
                return files;
            }
            else
            {
                return new FileInfo[0];
            }
        }

        /// <summary>
        /// Builds an apostrophe, the device's O2Ref in current-culture formatting, and " %". For
        /// example, 3 becomes "'3 %".
        /// </summary>
        public static string GetO2Ref(DadexModels.Model.MeasurementContainer container)
        {
            return "'" + container.MeasureControl.MeasureInfoFromDevice.O2Ref.ToString() + " %";
        }

        /// <summary>
        /// CO2max is stored as a string and divided by ten. For example, "118" becomes "'11.8 %",
        /// or "'11,8 %" under German culture. A missing fuel or CO2max gives "n/a". A non-numeric
        /// string makes double.Parse throw.
        /// </summary>
        public static string GetCO2Max(DadexModels.Model.MeasurementContainer container)
        {
            if (container.MeasureControl.Fuel != null && container.MeasureControl.Fuel.CO2max != null)
            {
                return "'" + (double.Parse(container.MeasureControl.Fuel.CO2max) / 10.0).ToString() + " %";
            }
            else
            {
                return "n/a";
            }
        }

        public static string GetFuelname(DadexModels.Model.MeasurementContainer container)
        {
            return container.MeasureControl.FuelName;
        }

        /// <summary>
        /// Derives all paths from the current UI language: "de" gets German folder names, and every
        /// other language gets English ones. It then creates the folders and copies the embedded
        /// templates into them.
        /// </summary>
        public static void GetPaths(bool FirstRun)
        {
            string buildType = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Path.Combine with one argument returns that argument unchanged, so this is the
            // database path as given.
            string PathDatabase = Path.Combine(Database.SQLDBGeneric.GetDatabasePath());
            PathDocxTemplates = buildType == "de" ? Path.Combine(PathDatabase, "Docx2PDF\\Vorlagen") : Path.Combine(PathDatabase, "Docx2PDF\\Templates");
            // The protocol folder sits under the user's Personal (Documents) folder and keeps a
            // trailing backslash, unlike the other paths.
            PathPdfProtocols = buildType == "de" ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\VelvaNix Messprotokolle\\" : Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\VelvaNix Measurement protocols\\";
              PathTempPNGs = Path.Combine(PathDatabase, "TempPDFs");

          
            // Only the path to the logo file is set here. No file or folder is created for it.
            PathLogo = Path.Combine(PathDatabase, "Logo.bmp");

            #region Create all folders if first run


            // Because this flag is true, the block below runs on every call whatever FirstRun is.
            // Directory.CreateDirectory does nothing for existing folders, and CopyTemplates skips
            // existing files, so repeated runs keep templates the user has edited.
            bool forceCreateOrCheck = true;


            if (FirstRun | forceCreateOrCheck)
            {
                switch (buildType)
                {
                    // German builds get one subfolder per protocol family under the template
                    // folder. Each is paired with the embedded-resource prefix for the same
                    // family.
                    case "de":
                        // pfade erstellen
                        Directory.CreateDirectory(PathPdfProtocols);
                        Directory.CreateDirectory(PathDocxTemplates);
                        Directory.CreateDirectory(PathDocxTemplates + "\\4PA");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Allgemein");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Belast");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Dichtheit");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Druck");
                        Directory.CreateDirectory(PathDocxTemplates + "\\DWA139");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Festigkeit");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Flow");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Frei");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Leitung");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Gebrauch");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Temperatur");
                        Directory.CreateDirectory(PathDocxTemplates + "\\Verbrennung");


                        // dateien kopieren
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates._4PA.", PathDocxTemplates + "\\4PA");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Allgemein.", PathDocxTemplates + "\\Allgemein");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Belast.", PathDocxTemplates + "\\Belast");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Dichtheit.", PathDocxTemplates + "\\Dichtheit");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Druck.", PathDocxTemplates + "\\Druck");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.DWA139.", PathDocxTemplates + "\\DWA139");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Festigkeit.", PathDocxTemplates + "\\Festigkeit");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Flow.", PathDocxTemplates + "\\Flow");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Frei.", PathDocxTemplates + "\\Frei");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Leitung.", PathDocxTemplates + "\\Leitung");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Gebrauch.", PathDocxTemplates + "\\Gebrauch");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Temperatur.", PathDocxTemplates + "\\Temperatur");
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplates.Verbrennung.", PathDocxTemplates + "\\Verbrennung");
                        break;

                    // Every non-German UI language shares a single Reports folder, filled from the
                    // DocxTemplatesEN resources.
                    default:

                        // pfade erstellen
                        Directory.CreateDirectory(PathPdfProtocols);
                        Directory.CreateDirectory(PathDocxTemplates);
                        Directory.CreateDirectory(PathDocxTemplates + "\\Reports");

                        // dateien kopieren
                        CopyTemplates("VelvaNix.Docx2PDF.DocxTemplatesEN.Reports.", PathDocxTemplates + "\\Reports");
                        break;

                }
            }

            #endregion
        }

        /// <summary>
        /// Checks only whether the Excel.Application ProgID is registered, through
        /// Type.GetTypeFromProgID, which returns null when it is not. Excel is not started.
        /// </summary>
        public static bool ExcelExists()
        {
            Type officeType = Type.GetTypeFromProgID("Excel.Application");
            if (officeType == null)
            {
                return false;
            }
            else
                return true;

        }

        /// <summary>
        /// Parses with de-DE when no culture is given. With NumberStyles.Number, "1.234,5" counts
        /// as numeric while "1,234.5" does not. Null and whitespace return false.
        /// </summary>
        public static bool IsNumeric(this string str, System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo culture = null)
        {
            if (culture == null)
                culture = new System.Globalization.CultureInfo("de-DE", false);
            double d;
            return double.TryParse(str, style, culture, out d) && !string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// True only for a value that parses and is below zero. "-3,5" gives true, "3,5" gives
        /// false, "abc" gives false, and "-0" gives false because negative zero is not less than 0.
        /// </summary>
        public static bool IsNumericNegative(this string str, System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo culture = null)
        {
            if (culture == null)
                culture = new System.Globalization.CultureInfo("de-DE", false);
            bool isnumeric = double.TryParse(str, style, culture, out double d) && !string.IsNullOrWhiteSpace(str);

            if (isnumeric)
            {
                if (d < 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Check if application in started in debug mode or release mode
        /// </summary>
        /// <returns>in debug mode = true;  else false</returns>
        public static bool isDebugMode()
        {
            // Any folder or file name containing "debug" in any case counts as debug mode, since
            // the whole executable path is upper-cased and searched.
            var path = System.Windows.Forms.Application.ExecutablePath;
            if (path.ToUpperInvariant().Contains("DEBUG"))
                return true;

            return false; // in Release mode
        }

        #region private functions
        /// <summary>
        /// Copies every embedded resource whose name contains IdeFolderName into
        /// FilesystemFolderName, naming each file by stripping the prefix. For example,
        /// "VelvaNix.Docx2PDF.DocxTemplates.Druck.Report.docx" becomes "Report.docx". A file that
        /// already exists is never overwritten.
        /// </summary>
        private static void CopyTemplates(string IdeFolderName, string FilesystemFolderName)
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();
            // Matching uses Contains, not StartsWith, so every resource whose name includes the
            // prefix is selected. The trailing dot in each prefix keeps a folder name from
            // matching a longer one.
            List<string> items = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(item => item.Contains(IdeFolderName)).ToList<string>();
            string FileName = "";
            foreach (var itemresource in items)
            {
                // Replace removes every occurrence of the prefix, leaving the rest of the resource
                // name as the file name.
                FileName = itemresource.Replace(IdeFolderName, "");
                if (File.Exists(FilesystemFolderName + "\\" + FileName)) continue; // already exists in filesystem, skip

                using (Stream input = _assembly.GetManifestResourceStream(itemresource))
                {
                    // Rewinds the resource stream so that the copy starts at its first byte.
                    input.Seek(0, SeekOrigin.Begin);
                    using (Stream output = File.Create(FilesystemFolderName + "\\" + FileName))
                    {
                        input.CopyTo(output);
                        input.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Value of the first entry whose Key is exactly "$Messdatum". The comparison
        /// is case-sensitive.
        /// </summary>
        public static string GetTimestampMessdatum(List<Placeholder> Platzhalter)
        {
            Placeholder found = Platzhalter.Find(item => item.Key == "$Messdatum");
            return found.Value;
        }
        #endregion


        #region Replacement Text with Check Marks
        /// <summary>
        /// Dokument hat einen Text (FindText) der ersetzt werden soll mit einem Text (ReplaceText)
        /// Das ist aber kein Text - das ist ein CheckBox
        /// 
        /// </summary>
        /// <param name="document"></param>
        /// <param name="Placeholder"></param>
        /// <param name="CheckboxText"></param>
        /// <param name="isChecked"></param>
        public static void ReplaceTRGI(Document document, string Placeholder, string CheckboxText, bool isChecked)
        {
            // For each occurrence of Placeholder, inserts a new checkbox form field just before
            // the found text. Afterwards every occurrence is replaced by a space and CheckboxText,
            // so the result reads as the checkbox followed by its label.
            int index = 0;
            int i = 0;
            TextRange range = null;


            // Searches case-insensitively for whole words. Replace at the end uses the same flags,
            // so it hits exactly the occurrences that received a checkbox.
            TextSelection[] selections = document.FindAllString(Placeholder, false, true);

            // When nothing is found the method returns at once, and the placeholder text is left
            // unchanged as well.
            if (selections == null)
                return;

            foreach (TextSelection selection in selections)
            {
                i++;
                CheckBoxFormField checkBoxCorrect = new CheckBoxFormField(document);
                // The counter i adds a suffix that keeps each checkbox name unique within the
                // document, for example "Name$Dicht1" and "Name$Dicht2".
                checkBoxCorrect.Name = "Name" + Placeholder + i.ToString();

                checkBoxCorrect.Checked = isChecked;
                // GetAsOneRange merges the selection into one text range so that its position
                // among the paragraph's children can be found.
                range = selection.GetAsOneRange();

                Paragraph paragraph = range.OwnerParagraph;

                index = paragraph.ChildObjects.IndexOf(range);
                // Inserting at the range's own index puts the checkbox in front of the placeholder
                // text. This must happen before the Replace below, while the text can still be
                // found.
                paragraph.ChildObjects.Insert(index, checkBoxCorrect);

            }

            document.Replace(Placeholder, " " + CheckboxText, false, true);
        }
        #endregion


        /// <summary>
        /// Write general debug file for PDF module only
        /// </summary>
        /// <param name="LogMessage"></param>
        public static void Log(string LogMessage)
        {
            // StackFrame(1) is the method that called Log and StackFrame(2) is the one that called
            // it. Both are read outside the try.
            var logDebugMessage = "[DebugInfo in " + new System.Diagnostics.StackFrame(1).GetMethod().Name + "]: ";
            var logCallingMethod = "[Calling from " + new System.Diagnostics.StackFrame(2).GetMethod().Name + "]: ";
            try
            {
                var isDebug = isDebugMode();
                // In debug mode the log sits next to the executable. Otherwise it goes to a
                // TestData folder relative to the current working directory, which has to exist.
                var path = (isDebug ? System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) : "./TestData") + "\\DebugPDFMessages" ;
                // One file per UTC day, for example DebugPDFMessages_2024-05-01.log, opened in
                // append mode. Each line is stamped with local time.
                System.IO.StreamWriter file = new System.IO.StreamWriter(path + "_" + DateTime.UtcNow.Date.ToString("yyyy-MM-dd") + ".log", true);
                file.WriteLine(DateTime.Now.ToString() + "\t" + LogMessage);
                file.Close();
            }
            catch (Exception e)
            {
                // Write failures are shown in a message box instead of being thrown, so logging
                // never stops the export.
                MessageBox.Show("Fehler in DebugLogger (PDF-Helpers)\n" + e.Message);
            }
        }

    }
}
