/*
 * Holds the TRGI, TRF and TRWI inspection choices for one blob record: a pipe type per rule set,
 * operating mode, leak measurement, two visual checks, usage, pipe material and six free texts.
 * The constructor that takes a BlobContainer copies its ID into RefID and its Repo, sets defaults
 * on the backing fields and then calls Refresh to load by RefID. Every public setter updates its
 * field and then calls SaveToRepo with RefID. GetBlobData and ReadFromBlobData convert the state
 * to and from nine enum bytes followed by newline-separated UTF-8 texts, while JSON serialization
 * is opt-in and covers only the enum fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

//*****************************
//*      TRGI  /TRF/TRWI      *
//*****************************
namespace ClientModels
{
    //********************************
    //*     TRGI  /TRF/TRWI enum     *
    //********************************

    public enum EnumRohrmaterial
    {
        /// <summary>
        /// Member order fixes the byte stored at blob offset 8 (notSelected 0 up to Kunststoff 4),
        /// so inserting or reordering members changes how existing blobs are read.
        /// </summary>
        notSelected,
        Edelstahl,
        /// <summary>
        /// verzinkter Stahl   ( bei TRWI verzinkterStahl )
        /// </summary>
        verzinkterStahl,
        Kupfer,
        Kunststoff
    }

    public enum EnumSichtkontolleAbspueren
    {
        
        /// <summary>
        /// Stored at blob offset 3, where notSelected is 0, IO is 1 and NIO is 2.
        /// </summary>
        notSelected,
        // ReSharper disable InconsistentNaming
        IO,
        NIO
        // ReSharper restore InconsistentNaming
    }

    public enum EnumSichtkontolleBaulicherZustand
    {
        /// <summary>
        /// Has no notSelected member, so IO is 0 and is what an unset field holds; the blob
        /// constructor sets NIO explicitly. Stored at offset 4.
        /// </summary>
        IO,
        NIO
    }

    public enum EnumUsage
    {
        /// <summary>
        /// Stored as a byte at offset 5, where notSelected is 0.
        /// </summary>
        notSelected,
        privatGenutzeAnlage,
        gewerblichGenutzteAnlage
    }

    public enum EUnitConvertDraft
    {
        [Tools.Helper.Display("hPa")]
        hPa,
        [Tools.Helper.Display("Pa")]
        Pa,
        [Tools.Helper.Display("inH2O")]
        inH2O,
        [Tools.Helper.Display("kPa")]
        kPa,
        [Tools.Helper.Display("mbar")]
        mbar,
        [Tools.Helper.Display("mmH2O")]
        mmH2O,
        [Tools.Helper.Display("cmH2O")]
        cmH2O,
        [Tools.Helper.Display("mmHg")]
        mmHg,
        [Tools.Helper.Display("inHg")]
        inHg,
        [Tools.Helper.Display("PSI")]
        PSI,
        [Tools.Helper.Display("MPa")]
        MPa
    }

    public enum EUnitConvertTemperature
    {
        [Tools.Helper.Display("°C")]
        DegreeCelcius,
        [Tools.Helper.Display("°F")]
        Fahrenheit
    }

    public enum EUnitConvertMassEnergy
    {
        [Tools.Helper.Display("mg/kWh")]
        mg_kWh,
        [Tools.Helper.Display("mg/MJ")]
        mg_MJ
    }



    public enum Leckmengenmessung
    {
        /// <summary>
        /// Stored at offset 2, with values from notSelected 0 to notAtAll 3.
        /// </summary>
        notSelected,
        unlimited,
        limited,
        notAtAll
    }

    public enum OperationModes
    {
        /// <summary>
        /// Stored at offset 1, with values from notSelected 0 to BetriebUnterbrochen 5, all fitting
        /// the single byte GetBlobData writes.
        /// </summary>
        notSelected,
        inBetrieb,
        /// <summary>
        /// neu verlegt  (nur TRWI)
        /// </summary>
        neuVerlegt,
        /// <summary>
        /// stillgelegt (nur TRGI)
        /// </summary>
        stillgelegt,
        /// <summary>
        /// ausserBetrieb  (nur TRGI)
        /// </summary>
        ausserBetrieb,
        /// <summary>
        /// Betrieb unterbrochen   (nur TRWI )
        /// </summary>
        BetriebUnterbrochen
    }

    public enum PipeTypes
    {
        /// <summary>
        /// TRGI pipe type, stored at offset 0.
        /// </summary>
        notSelected,
        Verbrauchsleitung,
        Verteilungsleitung,
        Anschlussleitung,
        Steigleitung
    }

    public enum PipeTypesTRF
    {
        /// <summary>
        /// TRF pipe type, stored at offset 6.
        /// </summary>
        notSelected,
        MDVersorgungsleitung,
        NDVersorgungsleitung,
        NDVerbrauchsleitung,
        NDFluessiggasleitung
    }

    public enum PipeTypesTRWI
    {
        /// <summary>
        /// TRWI pipe type, stored at offset 7; it has the same members as PipeTypes but is a
        /// separate type with its own byte.
        /// </summary>
        notSelected,
        Verbrauchsleitung,
        Verteilungsleitung,
        Anschlussleitung,
        Steigleitung
    }

    //**********************************
    //*     TRGI/TRF/TRWI Infos        *
    //**********************************

    [JsonObject(MemberSerialization.OptIn)]
    public class TrgiInfoModel : BlobContainer
    {
        /// <summary>
        /// Record ID used for every SaveToRepo and LoadFromRepo call here; it is set only by the
        /// BlobContainer constructor, so it stays 0 for instances made with the parameterless one.
        /// </summary>
        public int RefID { get; private set; } //  Verwende nicht BlobId  sondern RefId in ID umrechnen 

        public bool Designtime { get; set; } = true;

        /// <summary>
        /// Leaves RefID at 0, every enum field at its zero member and RohrmaterialListe null.
        /// </summary>
        public TrgiInfoModel()
        {
        }

        //*****   Brauchen wir für die Schnittstelle von Java nach C#   ************

        public TrgiInfoModel(BlobContainer container)
        {
            // RefID must be set before Refresh below, which loads by it, and before any setter
            // runs, since each setter saves under it.
            RefID = container.BlobModel.ID;

            Repo = container.Repo;
            // Defaults go to the backing fields rather than the properties, so no SaveToRepo call
            // is issued during construction.
            _selectedPipe = PipeTypes.notSelected;
            _operationMode = OperationModes.notSelected;
            _leckmenge = Leckmengenmessung.notSelected;
            _sichtkontolleAbspueren = EnumSichtkontolleAbspueren.notSelected;
            _sichtkontolleBaulicherzustand = EnumSichtkontolleBaulicherZustand.NIO;
            _usage = EnumUsage.notSelected;
            _selectedPipeTRF = PipeTypesTRF.notSelected;
            _selectedPipeTRWI = PipeTypesTRWI.notSelected;
            _rohrmaterial = EnumRohrmaterial.notSelected;

            // Entries follow the member order of EnumRohrmaterial, so index 2 is the text for
            // verzinkterStahl; SelectedIndex and Rohrmaterial are not linked to each other in this
            // type.
            RohrmaterialListe = new ObservableCollection<string>
            {
                "<Bitte wählen>",
                "Edelstahl",
                "verzinkter Stahl",
                "Kupfer",
                "Kunststoff"
            };
            // Assigned through the property, whose setter only logs and does not call SaveToRepo.
            SelectedIndex = 0; //"<Bitte wählen>" per Default

            //  Debug-Ausgabe
            var ldata = BitConverter.ToInt64(container.BlobModel.Data,0);
            // The line above reads the first eight bytes of the container's data as ticks; fewer
            // than eight bytes, or a value outside the DateTime range, makes the constructor throw
            // before Refresh runs.
            var lDateFromBlobData = new DateTime(ldata);
            Log($"\nRefId={RefID} {lDateFromBlobData.ToString("G")}");
            // Refresh comes last, once RefID and Repo are in place.
            Refresh();
        }

        //*********************************
        //*      Designtime Properties    *
        //*********************************

        public static string TrgiVisibility { get; set; }
        public static string TrfVisibility { get; set; }
        public static string TrwiVisibility { get; set; }

        // ********************************
        // *    Public Properties         *
        // ********************************

        private ObservableCollection<string> _rohrmaterialListe;

        /// <summary>
        /// Choice texts for the pipe material selection; only the BlobContainer constructor fills
        /// it.
        /// </summary>
        public ObservableCollection<string> RohrmaterialListe
        {
            get { return _rohrmaterialListe; }
            set
            {
                Set(ref _rohrmaterialListe, value);
            }
        }

        private int _selectedIndex;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                Set(ref _selectedIndex, value);
                // The bounds check yields an empty text for a null list, for -1, and for any index
                // at or past the list count.
                var lStr = RohrmaterialListe != null && value >= 0 && value < RohrmaterialListe.Count
                    ? RohrmaterialListe[value]
                    : string.Empty;
                Log($"Combobox SelectedIndex={value}  Text={lStr}");
            }
        }



        /// <summary>
        /// With opt-in serialization only fields carrying JsonProperty are written.
        /// StringEnumConverter writes member names, so JSON output does not depend on enum order,
        /// unlike the blob layout. The free-text fields have no attribute and are left out.
        /// </summary>
        [JsonProperty("Usage")]
        [JsonConverter(typeof(StringEnumConverter))]
        private EnumUsage _usage;

        public EnumUsage Usage
        {
            get { return _usage; }
            set
            {
                Log($"** SET Usage : SaveToRepo: RefID={RefID} Usage={value}");
                Set(ref _usage, value);
                // Like every setter in this type, it saves under RefID on each assignment, even
                // when the new value equals the old one.
                SaveToRepo(true, RefID);
            }
        }

        // ********* Leitungsart  *************
        [JsonProperty("SelectedPipe")]
        [JsonConverter(typeof(StringEnumConverter))]
        private PipeTypes _selectedPipe;

        public PipeTypes SelectedPipe
        {
            get { return _selectedPipe; }
            set
            {
                Log($"** SET SelectedPIPE : SaveToRepo: RefID={RefID} SelectedPipe={value}");
                Set(ref _selectedPipe, value);
                SaveToRepo(true, RefID);
            }
        }

        private string _freeextPipe;

        /// <summary>
        /// Written as the first text segment of the blob.
        /// </summary>
        public string FreetextPipe
        {
            get { return _freeextPipe; }
            set
            {
                Log($"SaveToRepo: RefID={RefID} _freeText={value}");
                Set(ref _freeextPipe, value);
                SaveToRepo(true, RefID);
            }
        }

        
        // ************************   TRF  ****************

        [JsonProperty("SelectedPipeTRF")]
        [JsonConverter(typeof(StringEnumConverter))]
        private PipeTypesTRF _selectedPipeTRF;

        /// <summary>
        /// Its byte sits at offset 6, between Usage and the TRWI pipe type.
        /// </summary>
        public PipeTypesTRF SelectedPipeTRF
        {
            get { return _selectedPipeTRF; }
            set
            {
                Log($"** SET SelectedPipeTRF : SaveToRepo: RefID={RefID} SelectedPipeTRF={value}");
                Set(ref _selectedPipeTRF, value);
                SaveToRepo(true, RefID);
            }
        }

        private string _freetextCommentTRF;

        /// <summary>
        /// Written as the sixth and last text segment, with no newline after it.
        /// </summary>
        public string FreetextCommentTRF
        {
            get { return _freetextCommentTRF; }
            set
            {
                Log($"SaveToRepo: RefID={RefID} _comment={value}");
                Set(ref _freetextCommentTRF, value);
                SaveToRepo(true, RefID);
            }
        }


        //************************   TRWI   ******************

        [JsonProperty("SelectedPipeTRWI")]
        [JsonConverter(typeof(StringEnumConverter))]
        private PipeTypesTRWI _selectedPipeTRWI;

        /// <summary>
        /// Its byte sits at offset 7, just before the material byte.
        /// </summary>
        public PipeTypesTRWI SelectedPipeTRWI
        {
            get { return _selectedPipeTRWI; }
            set
            {
                Log($"** SET SelectedPipeTRWI : SaveToRepo: RefID={RefID} SelectedPipeTRWI={value}");
                Set(ref _selectedPipeTRWI, value);
                SaveToRepo(true, RefID);
            }
        }

        private string _freetextPipeTRWI;

        /// <summary>
        /// Fourth text segment, after FreetextComment.
        /// </summary>
        public string FreetextPipeTRWI
        {
            get { return _freetextPipeTRWI; }
            set
            {
                Log($"SaveToRepo: RefID={RefID} _freetextPipeTRWI={value}");
                Set(ref _freetextPipeTRWI, value);
                SaveToRepo(true, RefID);
            }
        }


        //*******
        [JsonProperty("OperationMode")]
        [JsonConverter(typeof(StringEnumConverter))]
        private OperationModes _operationMode;

        public OperationModes OperationMode
        {
            get { return _operationMode; }
            set
            {
                Log($"** SET OperationMode : SaveToRepo: RefID={RefID} OperationMode={value}");
                Set(ref _operationMode, value);
                SaveToRepo(true, RefID);
            }
        }

        //********
        [JsonProperty("Leckmenge")]
        [JsonConverter(typeof(StringEnumConverter))]
        private Leckmengenmessung _leckmenge;

        public Leckmengenmessung Leckmenge
        {
            get { return _leckmenge; }
            set
            {
                Log($"** SET Leckmenge : SaveToRepo: RefID={RefID} Leckmenge={value}");
                Set(ref _leckmenge, value);
                SaveToRepo(true, RefID);
            }
        }


        [JsonProperty("SichtkontolleBaulicherzustand")]
        [JsonConverter(typeof(StringEnumConverter))]
        private EnumSichtkontolleBaulicherZustand _sichtkontolleBaulicherzustand;

        public EnumSichtkontolleBaulicherZustand SichtkontolleBaulicherzustand
        {
            get { return _sichtkontolleBaulicherzustand; }
            set
            {
                Log($"** SET SichtkontolleBaulicherzustand : SaveToRepo: RefID={RefID} SichtkontolleBaulicherzustand={value}");
                Set(ref _sichtkontolleBaulicherzustand, value);
                SaveToRepo(true, RefID);
            }
        }


        [JsonProperty("SichtkontolleAbspueren")]
        [JsonConverter(typeof(StringEnumConverter))]
        private EnumSichtkontolleAbspueren _sichtkontolleAbspueren;

        public EnumSichtkontolleAbspueren SichtkontolleAbspueren
        {
            get { return _sichtkontolleAbspueren; }
            set
            {
                Log($"** SET SichtkontolleAbspueren : SaveToRepo: RefID={RefID} SichtkontolleAbspueren={value}");
                Set(ref _sichtkontolleAbspueren, value);
                SaveToRepo(true, RefID);
            }
        }


        private string _freetextAbspueren;

        /// <summary>
        /// Second text segment, after FreetextPipe.
        /// </summary>
        public string FreetextAbspueren
        {
            get { return _freetextAbspueren; }
            set
            {
                Log($"SaveToRepo: RefID={RefID} _freetextAbspueren={value}");
                Set(ref _freetextAbspueren, value);
                SaveToRepo(true, RefID);
            }
        }


        //*********  Freitext   *************

        private string _freetextComment; // FreetextComment

        /// <summary>
        /// Third text segment, after FreetextAbspueren.
        /// </summary>
        public string FreetextComment
        {
            get { return _freetextComment; }
            set
            {
               Log($"SaveToRepo: RefID={RefID} _comment={value}");
                Set(ref _freetextComment, value);
                SaveToRepo(true, RefID);
            }
        }

        // ***************   Rohr ***********************
        [JsonProperty("Rohr")]
        [JsonConverter(typeof(StringEnumConverter))]
        private EnumRohrmaterial _rohrmaterial;

        public EnumRohrmaterial Rohrmaterial
        {
            get { return _rohrmaterial; }
            set
            {
                Log($"** SET Rohrmaterial : SaveToRepo: RefID={RefID} Rohrmaterial={value}");
                Set(ref _rohrmaterial, value);
                SaveToRepo(true, RefID);
            }
        }

        private string _freetextRohrmaterial;

        /// <summary>
        /// Fifth text segment, before FreetextCommentTRF.
        /// </summary>
        public string FreetextRohrmaterial
        {
            get { return _freetextRohrmaterial; }
            set
            {
                Log($"SaveToRepo: RefID={RefID} _freetextRohrmaterial={value}");
                Set(ref _freetextRohrmaterial, value);
                SaveToRepo(true, RefID);
            }
        }

        /// <summary>
        /// Bytes 0-8 hold the nine enum values, followed by six UTF-8 texts joined by newline
        /// characters with none after the last; null texts are written as empty. Example:
        /// SelectedPipe Steigleitung (4), OperationMode inBetrieb (1), all other enums 0 and
        /// FreetextPipe "A" give 4,1,0,0,0,0,0,0,0, then 0x41 and five 0x0A bytes, 15 bytes in
        /// total. A text that itself contains a newline shifts every later text by one slot when it
        /// is read back.
        /// </summary>
        public override byte[] GetBlobData()
        {
            //Debug   
            Log($"PipeType TRGI               ={SelectedPipe}  Enum-Index= {(byte)SelectedPipe}");
            Log($"Betriebszustand             ={OperationMode} Enum-Index= {(byte)OperationMode}");
            Log($"Leckmengenmessung           ={Leckmenge}     Enum-Index= {(byte)Leckmenge}");
            Log($"Sichtkontrolle Abspüren     ={SichtkontolleAbspueren}  Enum-Index= {(byte)SichtkontolleAbspueren}");
            Log($"Sichtkontrolle baulich      ={SichtkontolleBaulicherzustand} Enum-Index= {(byte)SichtkontolleBaulicherzustand}");
            Log($"Nutzung der Anlage          ={Usage} Enum-Index= {(byte)Usage}");
            Log($"PipeType TRF                ={SelectedPipeTRF} Enum-Index= {(byte)SelectedPipeTRF}");
            Log($"Bemerkung TR                =" + FreetextCommentTRF);
            Log($"PipeType TRWI               ={SelectedPipeTRWI} Enum-Index= {(byte) SelectedPipeTRWI}");
            Log($"Rohrmaterial                ={Rohrmaterial} Enum-Index= {(byte)Rohrmaterial}");
            //Debug


            try
            {
                // Casting an enum to byte keeps only its low byte; every member used here is below
                // 6, so no value is lost.
                var lstream = new List<byte>
                {
                    //Enus
                    (byte) SelectedPipe,            // 0
                    (byte) OperationMode,           // 1
                    (byte) Leckmenge,               // 2
                    (byte) SichtkontolleAbspueren,  // 3
                    (byte) SichtkontolleBaulicherzustand,// 4
                    (byte) Usage,                   // 5
                    (byte) SelectedPipeTRF,         // 6
                    (byte) SelectedPipeTRWI,        // 7
                    (byte) Rohrmaterial             // 8
                    //ab hier Freitext von TRGI
                };
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextPipe ?? string.Empty));
                lstream.AddRange(Encoding.UTF8.GetBytes("\n"));
                //
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextAbspueren ?? string.Empty));
                lstream.AddRange(Encoding.UTF8.GetBytes("\n"));
                //
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextComment ?? string.Empty));
                lstream.AddRange(Encoding.UTF8.GetBytes("\n"));
                //
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextPipeTRWI ?? string.Empty));
                lstream.AddRange(Encoding.UTF8.GetBytes("\n"));
                //
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextRohrmaterial ?? string.Empty));
                lstream.AddRange(Encoding.UTF8.GetBytes("\n"));
                //
                lstream.AddRange(Encoding.UTF8.GetBytes(FreetextCommentTRF ?? string.Empty));
                return lstream.ToArray();
            }
            catch (Exception ex)
            {
                // Any exception yields null instead of a partly built array.
                Log("!! Fehler:"+ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reverses GetBlobData: offsets 0-8 become the enum fields, and everything from offset 9
        /// on is decoded as UTF-8 and split on newlines into the six texts. Values go straight into
        /// the backing fields, so reading does not trigger SaveToRepo.
        /// </summary>
        protected override void ReadFromBlobData()
        {
            Log($"Data.Length={BlobModel.Data.Length.ToString()}");

            try
            {
                // Empty data leaves every field as it was. Data of one to eight bytes makes an
                // index read throw; the catch logs it, and fields read before the failure keep
                // their new values.
                if (BlobModel?.Data?.Length > 0)
                {
                    // Enum.ToObject accepts any byte, so a byte with no matching member yields an
                    // undefined enum value rather than an error.
                    _selectedPipe                 = (PipeTypes)Enum.ToObject(typeof(PipeTypes), BlobModel.Data[0]);
                    _operationMode                = (OperationModes)Enum.ToObject(typeof(OperationModes), BlobModel.Data[1]);
                    _leckmenge                    = (Leckmengenmessung)Enum.ToObject(typeof(Leckmengenmessung), BlobModel.Data[2]);
                    _sichtkontolleAbspueren       = (EnumSichtkontolleAbspueren)Enum.ToObject(typeof(EnumSichtkontolleAbspueren), BlobModel.Data[3]);
                    _sichtkontolleBaulicherzustand = (EnumSichtkontolleBaulicherZustand)Enum.ToObject(typeof(EnumSichtkontolleBaulicherZustand), BlobModel.Data[4]);
                    _usage                        = (EnumUsage)Enum.ToObject(typeof(EnumUsage), BlobModel.Data[5]);
                    _selectedPipeTRF              = (PipeTypesTRF)Enum.ToObject(typeof(PipeTypesTRF), BlobModel.Data[6]);
                    _selectedPipeTRWI             = (PipeTypesTRWI)Enum.ToObject(typeof(PipeTypesTRWI), BlobModel.Data[7]);
                    _rohrmaterial                 = (EnumRohrmaterial)Enum.ToObject(typeof(EnumRohrmaterial), BlobModel.Data[8]);

                    // The first text byte comes right after the last enum byte at index 8.
                    var lposEnumEnd = 9;
                    var lAnzahl = BlobModel.Data.Length;
                    // Exactly nine bytes means there is no text part, and the text fields keep
                    // their previous values.
                    if (lAnzahl > lposEnumEnd) //   Es sind Freitexte vorhanden
                    {
                        var lFreeLength = lAnzahl - lposEnumEnd;
                        string[] lstr;
                        // In the 15-byte example, the six bytes from offset 9 split into "A" and
                        // five empty strings. Fewer than five newlines give fewer than six parts,
                        // so a later index throws into the catch, and the texts read up to that
                        // point stay assigned.
                        lstr = Regex.Split(Encoding.UTF8.GetString(BlobModel.Data, lposEnumEnd, lFreeLength), "\n");
                        _freeextPipe                    = lstr[0] ?? "";
                        _freetextAbspueren              = lstr[1] ?? "";
                        _freetextComment                = lstr[2] ?? "";
                        _freetextPipeTRWI               = lstr[3] ?? "";
                        _freetextRohrmaterial           = lstr[4] ?? "";
                        _freetextCommentTRF             = lstr[5] ?? "";
                    }

                    //Debug
                    Log($"_selectedPipe TRGI        ={_selectedPipe}");
                    Log($"_operationMode            ={_operationMode}");
                    Log($"_leckmenge                ={_leckmenge}");
                    Log($"_sichtkontolleAbspueren   ={_sichtkontolleAbspueren}");
                    Log($"_sichtkontolleBaulich     ={_sichtkontolleBaulicherzustand}");
                    Log($"_usage                    ={_usage}");
                    Log($"_selectedPipe TRF         ={_selectedPipeTRF}");
                    Log($"_selectedPipeTRWI         ={_selectedPipeTRWI}");
                    Log($"_rohrmaterial             ={_rohrmaterial}");
                    Log($"Freetext Leitungsart TRGI ={FreetextPipe}");
                    Log($"Freetext Abspueren        ={FreetextAbspueren}");
                    Log($"Freetext TRGI gesamt      ={FreetextComment}");
                    Log($"Freetext Leitungsart TRWI ={FreetextPipeTRWI}");
                    Log($"Freetext Rohrmaterial TRWI={FreetextRohrmaterial}");
                }
            }
            catch (Exception e)
            {
                Log($"!!  Fehler:{e.ToString()}");
            }
        }

        /// <summary>
        /// Constant type identifier for this model; Refresh includes it in its log line.
        /// </summary>
        protected override int GetTypeID()
        {
            return 12;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
        }

        //   *************  Debug / Exception  *************
        public static void Log(string logMessage)
        {
        }

        //   *************  Methods  *************

        public void Refresh()
        {
            Log($"Starte LoadFromRepo() für RefId {RefID}  TypID{GetTypeID()}");
            // Loads the record stored under RefID; the blob constructor calls this as its final
            // step.
            LoadFromRepo(RefID, false);
            Log("Fertig LoadFromRepo()");
        }
    } // end TrgiInfoModel
 }
