/*
 * Application settings, kept as one sqlite-net row and shared through a lazily created instance
 * guarded by a lock. Each persisted setter writes the whole row back through SaveToRepo as soon as
 * its value really changes. The unit and averaging setters also broadcast an MvvmLight message so
 * that listeners can refresh displayed names and units. The enums choose the units, and their
 * EnumValueConverter subclasses give them converter types. SetAvgPoints turns an averaging window
 * and a logging interval into a sample count.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SQLite;
using System;
using System.Linq;
using Tools.Converter;

namespace ClientModels
{
    public enum EUnitConvertDraft
    {
        PA,
        /// <summary>
        /// MMWS has the explicit value 4, so the valid Draft values are 0 and 4, not 0 and 1.
        /// </summary>
        MMWS = 4
    };
    public enum EUnitConvertTemperature
    {
        [NameValueConverter(StaticString = "StCelsius")]
        CEL,
        [NameValueConverter(StaticString = "StFahrenheit")]
        FAH,
        [NameValueConverter(StaticString = "StKelvin")]
        KE
    };
    public enum EUnitConvertMassEnergy
    {
        KG,
        LB
    };

    public class DraftConverter : EnumValueConverter<EUnitConvertDraft>
    {
        public DraftConverter()
        {
        }
    }

    public class TemperatureConverter : EnumValueConverter<EUnitConvertTemperature>
    {
        public TemperatureConverter()
        {
        }
    }

    public class MassEnergyConverter : EnumValueConverter<EUnitConvertMassEnergy>
    {
        public MassEnergyConverter()
        {
        }
    }

    public class SettingsModel : ObservableObject, IDBObject
    {
        #region Static-Instance
        private static SettingsModel _instance = null;
        private static readonly object _padlock = new object();

        /// <summary>
        /// The lock makes concurrent first calls create a single instance. A stored row is
        /// preferred; otherwise a new, unsaved instance is made. Once the instance exists, the repo
        /// passed by later calls is ignored.
        /// </summary>
        public static SettingsModel GetInstance(IClientRepository repo)
        {
            lock (_padlock)
            {
                if (_instance == null)
                {
                    _instance = repo.GetAllObjects<SettingsModel>(false).FirstOrDefault() ?? new SettingsModel(repo);
                    // Assigned on both paths so that setters on a loaded row can persist; without
                    // a repository, SaveToRepo returns false.
                    _instance.Repo = repo;
                }

                return _instance;
            }
        }
        #endregion
        #region Properties
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        private int _selectedProgramId = 0;
        public int SelectedProgramId
        {
            // 0 means unset and reads as 1, so a fresh row reports program 1 while its field still
            // holds 0.
            get => _selectedProgramId == 0 ? 1 : _selectedProgramId;
            set
            {
                if (Set(ref _selectedProgramId, value))
                {
                    SaveToRepo();
                }
            }
        }
        private int _selectedFuelId = 0;
        public int SelectedFuelId
        {
            get
            {
                return _selectedFuelId;
            }
            set
            {
                if (Set(ref _selectedFuelId, value))
                {
                    SaveToRepo();
                }
            }
        }
        private EUnitConvertDraft _draft = 0;
        public EUnitConvertDraft Draft
        {
            get => _draft;
            set
            {
                if (Set(ref _draft, value))
                {
                    SaveToRepo();
                    SendNamesAndUnitsMessage();
                }
            }
        }
        private EUnitConvertTemperature _temperature = 0;
        public EUnitConvertTemperature Temperature
        {
            get => _temperature;
            set
            {
                if (Set(ref _temperature, value))
                {
                    SaveToRepo();
                    SendNamesAndUnitsMessage();
                }
            }
        }
        private EUnitConvertMassEnergy _massEnergy = 0;
        public EUnitConvertMassEnergy MassEnergy
        {
            get => _massEnergy;
            set
            {
                if (Set(ref _massEnergy, value))
                {
                    SaveToRepo();
                    SendNamesAndUnitsMessage();
                }
            }
        }
        private int _avgPoints = 1;
        public int AvgPoints
        {
            get => _avgPoints;
            set
            {
                if (Set(ref _avgPoints, value))
                {
                    SaveToRepo();
                    SendNamesAndUnitsMessage();
                    // AvgPointsAvailable is derived from AvgPoints, so its change has to be raised
                    // by hand.
                    RaisePropertyChanged(() => AvgPointsAvailable);
                }
            }
        }

        private EUnitConvertDraft? _draft1 = null;
        public EUnitConvertDraft? Draft1
        {
            // An unset value reads as MMWS and is stored in the field on that first read, without
            // a change notification.
            get => _draft1 = _draft1 ?? EUnitConvertDraft.MMWS;
            set
            {
                if (Set(ref _draft1, value))
                {
                    SaveToRepo();
                    SendNamesAndUnitsMessage();
                }
            }
        }

        private static void SendNamesAndUnitsMessage()
        {
            // Sends the string "Update" with the token "NamesAndUnits"; only recipients registered
            // for that token receive it.
            Messenger.Default.Send("Update", "NamesAndUnits");
        }

        [Ignore]
        public bool IsDraft1Visible { get; set; }

        private TimeSpan _avgTime = TimeSpan.FromMinutes(1);
        /// <summary>
        /// AvgTime is not persisted, and its setter does not save; SetAvgPoints sets it from the
        /// minutes passed in.
        /// </summary>
        [Ignore]
        public TimeSpan AvgTime
        {
            get => _avgTime;
            set => Set(ref _avgTime, value);
        }

        [Ignore]
        public bool AvgPointsAvailable => AvgPoints > 1;

        [Ignore]
        public IClientRepository Repo { protected get; set; }
        #endregion
        #region Constructor
        public SettingsModel() : this(null)
        {
        }
        /// <summary>
        /// Private, so outside code goes through GetInstance or through the parameterless
        /// constructor, which leaves Repo null.
        /// </summary>
        private SettingsModel(IClientRepository repo)
        {
            Repo = repo;
        }
        #endregion
        #region Methods
        public bool SaveToRepo()
        {
            if (Repo == null)
            {
                return false;
            }
            return Repo.SaveObject(this, true) > 0;
        }

        [Ignore]
        public bool IsSavedInDB => ID != 0;

        /// <summary>
        /// The count is the number of log samples that fit in the window, truncated: 1 minute at a
        /// 2 s interval gives 30, which is stored, and true is returned. A count below 2, or of
        /// 5000 and above, returns false. With force, AvgPoints is clamped to 2 or 5000; without
        /// it, AvgPoints is reset to 1, which turns AvgPointsAvailable off. Example: 10 minutes at
        /// 0.1 s gives 6000, so 5000 with force and 1 without. AvgTime keeps the requested window
        /// even when the count is rejected.
        /// </summary>
        public bool SetAvgPoints(double minutes, double logIntervalSeconds, bool force = false)
        {
            AvgTime = TimeSpan.FromMinutes(minutes);
            int points = (int)((1.0 / logIntervalSeconds) * AvgTime.TotalSeconds);

            if (points < 2)
            {
                if (force)
                {
                    AvgPoints = 2;
                }
                else
                {
                    AvgPoints = 1;
                }
                return false;
            }
            if (points >= 5000)
            {
                if (force)
                {
                    AvgPoints = 5000;
                }
                else
                {
                    AvgPoints = 1;
                }
                return false;
            }

            AvgPoints = points;
            return true;
        }
        #endregion
    }
}
