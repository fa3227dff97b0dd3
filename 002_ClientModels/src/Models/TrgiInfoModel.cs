/*
 * Form state for a TRGI record, stored as a blob of type TRGIFORM that refers to a container blob
 * through RefID. Each enum choice and free text is a change-notifying property, and each setter
 * saves the whole form via the base SaveToRepo with RefID. GetBlobData packs nine enum bytes
 * followed by six newline-separated UTF-8 texts. ReadFromBlobData unpacks the same layout straight
 * into the backing fields. The constructor writes defaults into fields, then Refresh asks the base
 * class to load the blob stored for RefID.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;

namespace ClientModels.Models
{
    public class TrgiInfoModel : BlobContainer
    {
        /// <summary>
        /// Choice texts for the pipe-material combo box; SelectedIndex indexes into this list.
        /// </summary>
        private ObservableCollection<string> _rohrmaterialListe;
        private int _selectedIndex;
        private EnumUsage _usage;
        private PipeTypes _selectedPipe;
        private string _freeextPipe;
        private PipeTypesTRF _selectedPipeTRF;
        private string _freetextCommentTRF;
        private PipeTypesTRWI _selectedPipeTRWI;
        private string _freetextPipeTRWI;

        private OperationModes _operationMode;
        private Leckmengenmessung _leckmenge;

        private EnumSichtkontolleBaulicherZustand _sichtkontolleBaulicherzustand;
        private EnumSichtkontolleAbspueren _sichtkontolleAbspueren;
        private string _freetextAbspueren;
        private string _freetextComment;

        private EnumRohrmaterial _rohrmaterial;
        private string _freetextRohrmaterial;

        #region Constructor
        /// <summary>
        /// Leaves RohrmaterialListe null, RefID 0 and the enum fields unset. Assigning
        /// SelectedIndex on such an instance throws, because its setter reads the list.
        /// </summary>
        public TrgiInfoModel() { }
        /// <summary>
        /// Defaults go into the backing fields, not the properties, because every property setter
        /// saves the form. Using the setters would call SaveToRepo once per default before the
        /// stored data were loaded. Most choices start at notSelected; the building-condition check
        /// starts at NIO.
        /// </summary>
        public TrgiInfoModel(BlobContainer container)
        {
            RefID = container.BlobModel.ID;
            Repo = container.Repo;

            _selectedPipe = PipeTypes.notSelected;
            _operationMode = OperationModes.notSelected;
            _leckmenge = Leckmengenmessung.notSelected;

            _sichtkontolleAbspueren = EnumSichtkontolleAbspueren.notSelected;
            _sichtkontolleBaulicherzustand = EnumSichtkontolleBaulicherZustand.NIO;
            _usage = EnumUsage.notSelected;

            _selectedPipeTRF = PipeTypesTRF.notSelected;
            _selectedPipeTRWI = PipeTypesTRWI.notSelected;

            _rohrmaterial = EnumRohrmaterial.notSelected;

            // The list must exist before SelectedIndex is set, since its setter reads
            // RohrmaterialListe[value]; index 0 is the placeholder entry.
            RohrmaterialListe = new ObservableCollection<string>() { "<Bitte wählen>", "Edelstahl", "verzinkter Stahl", "Kupfer", "Kunststoff" };
            SelectedIndex = 0;

            // The first eight bytes of the container's blob are read as DateTime ticks, used only
            // for the log line. With fewer than eight bytes, BitConverter throws and construction
            // fails.
            long ticks = BitConverter.ToInt64(container.BlobModel.Data, 0);
            DateTime dateTime = new DateTime(ticks);
            Log($"\nRefId={RefID} {dateTime}");
            // Loading comes last, after RefID, Repo, the defaults and the list are in place.
            Refresh();
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static string TrgiVisibility { get; set; }
        public static string TrfVisibility { get; set; }
        public static string TrwiVisibility { get; set; }

        public bool Designtime { get; set; } = true;

        /// <summary>
        /// ID of the container blob this form belongs to; set once in the constructor and used as
        /// the reference for every save and load.
        /// </summary>
        public int RefID { get; private set; }

        #region Observablecollection
        public ObservableCollection<String> RohrmaterialListe
        {
            get {  return _rohrmaterialListe; }
            set { Set(ref _rohrmaterialListe, value); }
        }

        /// <summary>
        /// Set raises PropertyChanged only on a change, but the lookup below runs every time. Value
        /// must be 0 to 4 for the five-entry list, or the indexer throws. GetBlobData does not
        /// write this index.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                Set(ref _selectedIndex, value);
                string s = RohrmaterialListe[value];
                Log($"Combobox SelectedIndex={value}  Text={s}");
            }
        }



        #endregion Observablecollection

        /// <summary>
        /// Every setter below follows one pattern: log, store via Set, then save the whole form
        /// under RefID. The save runs even for an unchanged value, since Set's result is not
        /// checked.
        /// </summary>
        public EnumUsage Usage
        {
            get { return _usage; }
            set
            {
                Log($"** SET Usage : SaveToRepo: RefID={RefID} Usage={value}");
                Set(ref _usage, value);
                SaveToRepo(true, RefID);
            }
        }

        public PipeTypes SelectedPipe
        {
            get { return _selectedPipe; }
            set
            {
                Log($"** SET SelectedPIPE : SaveToRepo: RefID={RefID} SelectedPipe={value}");
                // The explicit name equals the property name, so notification matches the other
                // setters.
                Set(ref _selectedPipe, value, "SelectedPipe");
                SaveToRepo(true, RefID);
            }
        }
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
        #endregion Properties


        #region Methods
        /// <returns>byte array with enum values and free texts or null if an exception occurred</returns>
        public override byte[] GetBlobData()
        {
            Log("PipeType TRGI               =" + SelectedPipe + "  Enum-Index= " + (byte)SelectedPipe);
            Log("Betriebszustand             =" + OperationMode + " Enum-Index= " + (byte)OperationMode);
            Log("Leckmengenmessung           =" + Leckmenge + "     Enum-Index= " + (byte)Leckmenge);
            Log("Sichtkontrolle Abspüren     =" + SichtkontolleAbspueren + "  Enum-Index= " + (byte)SichtkontolleAbspueren);
            Log("Sichtkontrolle baulich      =" + SichtkontolleBaulicherzustand + " Enum-Index= " + (byte)SichtkontolleBaulicherzustand);
            Log("Nutzung der Anlage          =" + Usage + " Enum-Index= " + (byte)Usage);
            Log("PipeType TRF                =" + SelectedPipeTRF + " Enum-Index= " + (byte)SelectedPipeTRF);
            Log("Bemerkung TR                =" + FreetextCommentTRF);
            Log("PipeType TRWI               =" + SelectedPipeTRWI + " Enum-Index= " + (byte)SelectedPipeTRWI);
            Log("Rohrmaterial                =" + Rohrmaterial + " Enum-Index= " + (byte)Rohrmaterial);
            try
            {
                // Layout: byte 0 SelectedPipe, 1 OperationMode, 2 Leckmenge, 3
                // SichtkontolleAbspueren, 4 SichtkontolleBaulicherzustand, 5 Usage, 6
                // SelectedPipeTRF, 7 SelectedPipeTRWI, 8 Rohrmaterial. Each enum is cast to a
                // single byte, so only underlying values 0 to 255 round-trip. This order must
                // match ReadFromBlobData index for index.
                List<byte> byteList = new List<byte>()
                    {
                        (byte)SelectedPipe,
                        (byte)OperationMode,
                        (byte)Leckmenge,
                        (byte)SichtkontolleAbspueren,
                        (byte)SichtkontolleBaulicherzustand,
                        (byte)Usage,
                        (byte)SelectedPipeTRF,
                        (byte)SelectedPipeTRWI,
                        (byte)Rohrmaterial,
                    };
                // Six texts follow in this order, separated by single "\n" bytes, with null
                // written as empty. Example: FreetextPipe "A", FreetextCommentTRF "B" and the rest
                // null give 9 enum bytes plus "A\n\n\n\n\nB", 16 bytes in all. Reading splits at
                // every "\n", so a text that contains one spills into the following slots.
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextPipe ?? string.Empty));
                byteList.AddRange(Encoding.UTF8.GetBytes("\n"));
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextAbspueren ?? string.Empty));
                byteList.AddRange(Encoding.UTF8.GetBytes("\n"));
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextComment ?? string.Empty));
                byteList.AddRange(Encoding.UTF8.GetBytes("\n"));
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextPipeTRWI ?? string.Empty));
                byteList.AddRange(Encoding.UTF8.GetBytes("\n"));
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextRohrmaterial ?? string.Empty));
                byteList.AddRange(Encoding.UTF8.GetBytes("\n"));
                byteList.AddRange(Encoding.UTF8.GetBytes(FreetextCommentTRF ?? string.Empty));
                return byteList.ToArray();
            }
            catch (Exception exc)
            {
                Log("!! Fehler:" + exc.ToString());
                // Any exception while building the bytes yields null instead of data.
                return null;
            }
        }

        /// <summary>
        /// Fills the backing fields directly, so no setter runs while loading: no PropertyChanged
        /// is raised and no save is triggered.
        /// </summary>
        protected override void ReadFromBlobData()
        {
            Log("Data.Length=" + BlobModel.Data.Length);
            try
            {
                // Null or empty data leaves every field at its current value.
                if (BlobModel?.Data?.Length > 0)
                {
                    // Enum.ToObject accepts any byte, including values the enum does not define.
                    _selectedPipe = (PipeTypes)Enum.ToObject(typeof(PipeTypes), BlobModel.Data[0]);
                    _operationMode = (OperationModes)Enum.ToObject(typeof(OperationModes), BlobModel.Data[1]);
                    _leckmenge = (Leckmengenmessung)Enum.ToObject(typeof(Leckmengenmessung), BlobModel.Data[2]);
                    _sichtkontolleAbspueren = (EnumSichtkontolleAbspueren)Enum.ToObject(typeof(EnumSichtkontolleAbspueren), BlobModel.Data[3]);
                    _sichtkontolleBaulicherzustand = (EnumSichtkontolleBaulicherZustand)Enum.ToObject(typeof(EnumSichtkontolleBaulicherZustand), BlobModel.Data[4]);
                    _usage = (EnumUsage)Enum.ToObject(typeof(EnumUsage), BlobModel.Data[5]);
                    _selectedPipeTRF = (PipeTypesTRF)Enum.ToObject(typeof(PipeTypesTRF), BlobModel.Data[6]);
                    _selectedPipeTRWI = (PipeTypesTRWI)Enum.ToObject(typeof(PipeTypesTRWI), BlobModel.Data[7]);
                    _rohrmaterial = (EnumRohrmaterial)Enum.ToObject(typeof(EnumRohrmaterial), BlobModel.Data[8]);
                    // Texts begin right after the nine enum bytes; with exactly nine bytes, the
                    // free texts keep their current values.
                    int Offset = 9;
                    int blobTextArraySize = BlobModel.Data.Length;
                    if (blobTextArraySize > Offset)
                    {
                        int blobTextSize = blobTextArraySize - Offset;
                        // Splitting "A\n\n\n\n\nB" gives "A", four empty strings and "B" for the
                        // six slots. With fewer than five separators, the out-of-range index lands
                        // in the catch below.
                        string[] blobTextArray = Regex.Split(Encoding.UTF8.GetString(BlobModel.Data, Offset, blobTextSize), "\n");
                        _freeextPipe = blobTextArray[0] ?? string.Empty;
                        _freetextAbspueren = blobTextArray[1] ?? string.Empty;
                        _freetextComment = blobTextArray[2] ?? string.Empty;
                        _freetextPipeTRWI = blobTextArray[3] ?? string.Empty;
                        _freetextRohrmaterial = blobTextArray[4] ?? string.Empty;
                        _freetextCommentTRF = blobTextArray[5] ?? string.Empty;
                    }
                    Log("_selectedPipe TRGI        =" + _selectedPipe.ToString());
                    Log("_operationMode            =" + _operationMode.ToString());
                    Log("_leckmenge                =" + _leckmenge.ToString());
                    Log("_sichtkontolleAbspueren   =" + _sichtkontolleAbspueren.ToString());
                    Log("_sichtkontolleBaulich     =" + _sichtkontolleBaulicherzustand.ToString());
                    Log("_usage                    =" + _usage.ToString());
                    Log("_selectedPipe TRF         =" + _selectedPipeTRF.ToString());
                    Log("_selectedPipeTRWI         =" + _selectedPipeTRWI.ToString());
                    Log("_rohrmaterial             =" + _rohrmaterial.ToString());
                    Log("Freetext Leitungsart TRGI =" + FreetextPipe);
                    Log("Freetext Abspueren        =" + FreetextAbspueren);
                    Log("Freetext TRGI gesamt      =" + FreetextComment);
                    Log("Freetext Leitungsart TRWI =" + FreetextPipeTRWI);
                    Log("Freetext Rohrmaterial TRWI=" + FreetextRohrmaterial);
                }
            }
            catch (Exception exc)
            {
                // Failures are only logged; fields assigned before the failure keep their new
                // values.
                Log("!!  Fehler:" + exc.ToString());
            }
        }

        /// <summary>
        /// Blob type under which this form is saved and looked up.
        /// </summary>
        protected override int GetTypeID()
        {
            return (int)SQLiteRepo.EnumBlobTypeIDs.TRGIFORM;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
        }

        public static void Log(string logMessage)
        {
        }


        /// <summary>
        /// Loads the form stored for RefID. The constructor calls it last, and calling it again
        /// repeats the load.
        /// </summary>
        public void Refresh()
        {
            Log($"Starte LoadFromRepo() für RefId {RefID}  TypID{GetTypeID()}");
            LoadFromRepo(RefID);
            Log("Fertig LoadFromRepo()");
        }

        #endregion Methods

    }
}
