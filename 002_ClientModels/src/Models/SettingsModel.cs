/*
 * Unit enums carry display labels for their members. SettingsModel is a single shared settings
 * row: GetInstance loads the first stored row, or creates one, and keeps it for the rest of the
 * process. Each persisted setter saves the row only when the value changes. The unit and averaging
 * setters also broadcast an "Update" message with the "NamesAndUnits" token so that listeners can
 * refresh their labels. SetAvgPoints turns an averaging window in minutes and a log interval in
 * seconds into a sample count.
 */
using ClientModels.Interfaces;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using SQLite;
using System;
using System.Linq;
using Tools.Helper;

namespace ClientModels.Models
{
    public enum EUnitConvertTemperature { [Display("°C")] DegreeCelcius, [Display("°F")] Fahrenheit }
    public enum EUnitConvertDraft { [Display("hPa")] hPa, [Display("Pa")] Pa, [Display("inH2O")] inH2O, [Display("kPa")] kPa, [Display("mbar")] mbar, [Display("mmH2O")] mmH2O, [Display("cmH2O")] cmH2O, [Display("mmHg")] mmHg, [Display("inHg")] inHg, [Display("PSI")] PSI, [Display("MPa")] MPa, [Display("p")] p, [Display("mmWS")] mmWS, [Display("inchWS")] inChWS, [Display("inWS")] inWS, [Display("Torr")] Torr }
    public enum EUnitConvertMassEnergy { [Display("mg/kWh")] mg_kWh, [Display("mg/MJ")] mg_MJ }

    public class SettingsModel : ObservableObject, IDBObject
    {
        private static SettingsModel _instance = null;
        private static readonly object _padlock = new object();

        /// <summary>
        /// The lock ensures only one instance is created even if callers race. The repository from
        /// the first call is kept, and later calls ignore their repo argument.
        /// </summary>
        public static SettingsModel GetInstance(IClientRepository repo)
        {
            lock (_padlock)
            {
                if (_instance == null)
                {
                    _instance = repo.GetAllObjects<SettingsModel>().FirstOrDefault() ?? new SettingsModel(repo);
                    // A row loaded from the database has no repository set, so it is assigned
                    // here; otherwise SaveToRepo would always return false.
                    _instance.Repo = repo;
                }
                return _instance;
            }
        }

        /// <summary>
        /// Leaves Repo null, so a model built this way saves nothing until Repo is assigned.
        /// </summary>
        public SettingsModel() : this(null) { }

        private int _avgPoints = 1;
        /// <summary>
        /// AvgTime is marked [Ignore] and is not stored, so it starts at one minute on every run,
        /// while AvgPoints is stored.
        /// </summary>
        private TimeSpan _avgTime = TimeSpan.FromMinutes(1);

        private SettingsModel(IClientRepository repo)
        {
            this.Repo = repo;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        private int _selectedProgramId;
        public int SelectedProgramId
        {
            // A stored value of 0 is read as program 1.
            get => _selectedProgramId == 0 ? 1 : _selectedProgramId;
            set { if (Set(ref _selectedProgramId, value)) SaveToRepo(); }
        }

        private int _selectedFuelId;
        public int SelectedFuelId
        {
            get => _selectedFuelId;
            set { if (Set(ref _selectedFuelId, value)) SaveToRepo(); }
        }

        private EUnitConvertDraft _draft;
        public EUnitConvertDraft Draft
        { get => _draft; set { if (Set(ref _draft, value)) { SaveToRepo(); SendNamesAndUnitsMessage(); } } }

        private EUnitConvertTemperature _temperature;
        public EUnitConvertTemperature Temperature
        { get => _temperature; set { if (Set(ref _temperature, value)) { SaveToRepo(); SendNamesAndUnitsMessage(); } } }

        private EUnitConvertMassEnergy _massEnergy;
        public EUnitConvertMassEnergy MassEnergy
        { get => _massEnergy; set { if (Set(ref _massEnergy, value)) { SaveToRepo(); SendNamesAndUnitsMessage(); } } }

        public int AvgPoints
        {
            get => _avgPoints;
            // AvgPointsAvailable is derived from AvgPoints, so its change is raised here as well.
            set { if (Set(ref _avgPoints, value)) { SaveToRepo(); SendNamesAndUnitsMessage(); RaisePropertyChanged(() => AvgPointsAvailable); } }
        }

        private EUnitConvertDraft? _draft1;
        /// <summary>
        /// A null value is replaced with mbar on first read and kept in the field.
        /// </summary>
        public EUnitConvertDraft? Draft1
        { get => _draft1 ?? (_draft1 = EUnitConvertDraft.mbar); set { if (Set(ref _draft1, value)) { SaveToRepo(); SendNamesAndUnitsMessage(); } } }

        /// <summary>
        /// [Ignore] keeps SQLite from mapping this property to a column, as on the other marked
        /// members.
        /// </summary>
        [Ignore]
        public bool IsDraft1Visible { get; set; }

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

        /// <summary>
        /// Returns false when no repository is set or when SaveObject reports 0.
        /// </summary>
        public bool SaveToRepo() => Repo != null && Repo.SaveObject(this) > 0;

        private static void SendNamesAndUnitsMessage()
        {
            // MvvmLight delivers the "Update" string only to receivers registered for the
            // "NamesAndUnits" token.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("Update", "NamesAndUnits");
        }

        [Ignore]
        public bool IsSavedInDB => ID != 0;

        /// <summary>
        /// Count = window seconds / log interval, truncated. For example, 2 minutes at 0.5 s gives
        /// 240 and returns true. A count below 2 sets 1, or 2 when forced; a count of 5000 or more
        /// sets 1, or 5000 when forced. Both of these cases return false. AvgTime keeps the new
        /// window in every case.
        /// </summary>
        public bool SetAvgPoints(double minutes, double logIntervalSeconds, bool force = false)
        {
            AvgTime = TimeSpan.FromMinutes(minutes);
            var value = (int)((1 / logIntervalSeconds) * AvgTime.TotalSeconds);
            if (value >= 2)
            {
                if (value < 5000)
                    AvgPoints = value;
                else
                {
                    AvgPoints = force ? 5000 : 1;
                    return false;
                }
            }
            else
            {
                AvgPoints = force ? 2 : 1;
                return false;
            }

            return true;
        }
    }
}
