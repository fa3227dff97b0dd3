/*
 * Keeps the application settings as one stored row and exposes them through a lazily created
 * Instance shared by the whole process. That instance loads the first stored row when it is
 * created and reloads whenever a DataBaseUpdate message arrives. Each settings property saves the
 * whole object only when its value actually changes and IsLoading is false. Reloading goes through
 * CopyFrom, which sets IsLoading for the duration of the copy. The copied values therefore pass
 * through the setters, raising change notifications and the sample-rate message, without being
 * written back. Some setters enforce license limits and ranges, and these apply to loaded values
 * too.
 */
namespace VelvaNix.Model
{
    using DatabaseClasses;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using SELROVIA.License.Manager;
    using VelvaNix.Database;
    using VelvaNix.Message;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// Model for application settings. Singleton.
    /// </summary>
    public class AppSettingsModel : ObservableObject, IDBObject
    {
        private static readonly object syncRoot = new object();

        private static volatile AppSettingsModel instance;

        public static AppSettingsModel Instance
        {
            get
            {
                // Double-checked locking. volatile makes a finished instance visible to other
                // threads, and the second null test inside the lock stops two threads that both
                // saw null from each building an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new AppSettingsModel(RepositoryAccess.Repo);
                    }
                }

                return instance;
            }
        }

        #region Fields
        private bool _modbusActive;
        private bool _mqttActive;

        private bool _sumUpAutoMeasure = true;

        private int _countOfTableColumns = 1;

        private bool _isDeviceListVisible = true;

        private bool _showConfirmWindow = true;

        private bool _scanForBTDevicesOnStartup = false;

        #region Recording measurement

        /// <summary>
        /// These defaults stay in effect when no stored row exists. They are written only once some
        /// setter changes a value.
        /// </summary>
        private TimeSpan _logInterval = TimeSpan.FromSeconds(1);

        private TimeSpan _timedMeasurement = TimeSpan.FromSeconds(0);

        private TimeSpan _maxProtocolLenghth = TimeSpan.FromDays(1);

        private TimeSpan _defaultTimeAxisLength = TimeSpan.FromMinutes(5);
        #endregion Recording measurement

        #region Export

        private CSVSeparator _commaSeparator = CSVSeparator.Default;

        private bool _backupOnClose = false;

        private string _backupPath = null;
        #endregion Export

        #region Other

        private bool _showCommercialOnStart = true;

        private bool _showMinMaxValue = true;

        private bool _showSeriesInOneGraph = true;
        #endregion Other
        #endregion Fields

        #region Enums

        public enum CSVSeparator
        {
            Default = 0,
            Comma = 1,
            Semicolon = 2
        }
        #endregion Enums

        #region Constructors
        /// <summary>
        /// Instances made through this constructor start in loading mode, so their setters never
        /// save until IsLoading is cleared, which CopyFrom does when it finishes.
        /// </summary>
        public AppSettingsModel()
        {
            this.IsLoading = true;
        }

        /// <summary>
        /// Loads settings from repo.
        /// </summary>
        /// <param name="repo"></param>
        private AppSettingsModel(IBaseRepository repo)
        {
            // Repo is set first so LoadFromRepo can read. IsLoading is false on this path, so
            // after the load any setter change is saved at once.
            this.Repo = repo;
            LoadFromRepo();

            // Reloads each time a message is sent with the DataBaseUpdate token. The final false
            // registers the recipient without keeping it alive.
            Messenger.Default.Register<AppSettingsModel>(this, "DataBaseUpdate", (settings) =>
            {
                LoadFromRepo();
            }, false);
        }

        #endregion Constructors

        #region Properties
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        #region Modbus/MQTT
        public bool ModbusActive
        {
            get
            {
                return _modbusActive;
            }
            set
            {
                if (Set(ref this._modbusActive, value)) SaveToRepo();
            }
        }
        #endregion Modbus/MQTT

        #region Measure
        public bool SumUpAutoMeasure
        {
            get { return this._sumUpAutoMeasure; }
            set { if (Set(ref this._sumUpAutoMeasure, value)) SaveToRepo(); }
        }

        public int CountOfTableColumns
        {
            get
            {
                return _countOfTableColumns;
            }
            set
            {
                // Clamped to the first and last entries of AllowedTableColumns, so 0 becomes 1 and
                // 5 becomes 3. This relies on that list being in ascending order.
                if (value < AllowedTableColumns.First()) value = AllowedTableColumns.First();
                if (value > AllowedTableColumns.Last()) value = AllowedTableColumns.Last();

                if (Set(ref this._countOfTableColumns, value)) SaveToRepo();
            }
        }
        #endregion Measure

        #region View

        public bool IsDeviceListVisible
        {
            get
            {
                return _isDeviceListVisible;
            }
            set
            {
                if (Set(ref this._isDeviceListVisible, value)) SaveToRepo();
            }
        }

        public bool ShowConfirmWindow
        {
            get { return this._showConfirmWindow; }
            set { if (Set(ref this._showConfirmWindow, value)) SaveToRepo(); }
        }

        public bool ScanForBTDevicesOnStartup
        {
            get
            {
                return _scanForBTDevicesOnStartup;
            }
            set
            {
                if (Set(ref this._scanForBTDevicesOnStartup, value)) SaveToRepo();
            }
        }
        #endregion View

        #region Recording measurement

        public TimeSpan LogInterval
        {
            get
            {
                return this._logInterval;
            }
            set
            {
                // Intervals above the license limit are dropped silently and the old value is
                // kept. This also applies to an interval that CopyFrom loads.
                if (value > LicenseLimitationModel.MaxLogTime) return;

                if (Set(ref this._logInterval, value))
                {
                    SaveToRepo();
                    RaisePropertyChanged(() => WarnLongLoading);
                    // The message is sent on every change, including changes made by CopyFrom
                    // during a reload, because IsLoading only blocks saving.
                    Messenger.Default.Send(new SamplerateMessage(this._logInterval));
                }
            }
        }

        public TimeSpan TimedMeasurement
        {
            get
            {
                return this._timedMeasurement;
            }
            set
            {
                // Any assignment, including one made while loading, is ignored when the license
                // does not allow timed measurement.
                if (!LicenseLimitationModel.CanTimedMeasurement) return;
                if (Set(ref this._timedMeasurement, value))
                {
                    SaveToRepo();
                    RaisePropertyChanged(() => IsTimedMeasurementAvailable);
                }
            }
        }

        /// <summary>
        /// Example: 30 seconds gives false and 1 minute gives true.
        /// </summary>
        public bool IsTimedMeasurementAvailable => TimedMeasurement >= TimeSpan.FromMinutes(1);

        public TimeSpan MaxProtocolLenghth
        {
            get
            {
                return this._maxProtocolLenghth;
            }
            set
            {
                if (Set(ref this._maxProtocolLenghth, value))
                {
                    SaveToRepo();
                    RaisePropertyChanged(() => WarnLongLoading);
                }
            }
        }

        public TimeSpan DefaultTimeAxisLength
        {
            get
            {
                return this._defaultTimeAxisLength;
            }
            set
            {
                if (Set(ref this._defaultTimeAxisLength, value)) SaveToRepo();
            }
        }

        #endregion Recording measurement

        #region Export

        public CSVSeparator CommaSeparator
        {
            get
            {
                return this._commaSeparator;
            }
            set
            {
                if (Set(ref this._commaSeparator, value)) SaveToRepo();
            }
        }


        public bool BackupOnClose
        {
            get
            {
                return this._backupOnClose;
            }
            set
            {
                if (Set(ref this._backupOnClose, value)) SaveToRepo();
            }
        }


        public string BackupPath
        {
            get
            {
                return this._backupPath;
            }
            set
            {
                if (Set(ref this._backupPath, value)) SaveToRepo();
            }
        }

        #endregion Export

        #region Other
        public bool ShowCommercialOnStart
        {
            get
            {
                return this._showCommercialOnStart;
            }
            set
            {
                if (Set(ref this._showCommercialOnStart, value)) SaveToRepo();
            }
        }

        public bool ShowMinMaxValue
        {
            get
            {
                return this._showMinMaxValue;
            }
            set
            {
                if (Set(ref this._showMinMaxValue, value)) SaveToRepo();
            }
        }

        public bool ShowSeriesInOneGraph
        {
            get
            {
                return this._showSeriesInOneGraph;
            }
            set
            {
                if (Set(ref this._showSeriesInOneGraph, value)) SaveToRepo();
            }
        }

        public bool MqttActive
        {
            get
            {
                return _mqttActive;
            }
            set
            {
                if (Set(ref this._mqttActive, value)) SaveToRepo();
            }
        }
            #endregion Other

            [Ignore]
        public bool IsSavedInDB => ID != 0;

        /// <summary>
        /// Settings are loading from db and will not be saved.
        /// </summary>
        [Ignore]
        public bool IsLoading { get; set; }

        /// <summary>
        /// Repository to save changes to database.
        /// </summary>
        [Ignore]
        private IBaseRepository Repo { get; set; }

        /// <summary>
        /// A new list is built on every access. CountOfTableColumns uses its first and last entries
        /// as bounds.
        /// </summary>
        [Ignore]
        public static List<int> AllowedTableColumns => new List<int> { 1, 2, 3 };
        #endregion Properties

        #region Functions

        /// <summary>
        /// Save to database.
        /// </summary>
        /// <returns></returns>
        private bool SaveToRepo() 
        {
            // Nothing is written while loading or without a repository, and false is returned in
            // either case.
            if (Repo == null || IsLoading) return false;

            return Repo.SaveObject(this) > 0;
        }

        /// <summary>
        /// Load settings from database 
        /// </summary>
        /// <returns></returns>
        private bool LoadFromRepo()
        {
            if (Repo is null) return false;

            // Only the first stored row is used. With no row, the current values stay and false is
            // returned.
            var settings = Repo.GetAllObjects<AppSettingsModel>(true).FirstOrDefault();
            if (settings != null)
            {
                CopyFrom(settings);
                return true;
            }
            else { return false; }
        }

        private void CopyFrom(AppSettingsModel other)
        {
            // IsLoading is set for the whole copy, so the setters below update and notify without
            // saving. ID is copied, so later saves carry the stored row's ID.
            IsLoading = true;

            this.ID = other.ID;
            #region Modbus/MQTT
            this.ModbusActive = other.ModbusActive;
            #endregion Modbus/MQTT

            #region Measurement
            this.SumUpAutoMeasure = other._sumUpAutoMeasure;
            this.CountOfTableColumns = other.CountOfTableColumns;
            #endregion Measurement

            #region View
            this.IsDeviceListVisible = other.IsDeviceListVisible;
            this.ShowConfirmWindow = other.ShowConfirmWindow;
            this.ScanForBTDevicesOnStartup = other._scanForBTDevicesOnStartup;
            #endregion View

            #region Recording measurement
            // A stored interval below one second becomes one second, so 0.5 s loads as 1 s. The
            // LogInterval setter can still reject the value against the license limit.
            this.LogInterval = other._logInterval.TotalSeconds < 1 ? TimeSpan.FromSeconds(1) : other._logInterval;
            this.MaxProtocolLenghth = other._maxProtocolLenghth;
            // Goes through the license check in the TimedMeasurement setter, so a disallowed
            // license keeps the current value.
            this.TimedMeasurement = other.TimedMeasurement;
            // An axis length below one second, such as a stored zero, falls back to five minutes.
            this.DefaultTimeAxisLength = other._defaultTimeAxisLength.TotalSeconds < 1 ? TimeSpan.FromMinutes(5) : other._defaultTimeAxisLength;
            #endregion Recording measurement

            #region Export
            this.CommaSeparator = other._commaSeparator;
            this.BackupOnClose = other._backupOnClose;
            this.BackupPath = other._backupPath;
            #endregion Export

            #region Other
            this.ShowCommercialOnStart = other._showCommercialOnStart;
            this.ShowMinMaxValue = other._showMinMaxValue;
            this.ShowSeriesInOneGraph = other._showSeriesInOneGraph;
            #endregion Other

            this.MqttActive = other.MqttActive;
            // IsLoading ends false whatever it was before the copy, so saving is enabled
            // afterwards.
            IsLoading = false;
        }

        /// <summary>
        /// Is the length of measurements (depends on log interval) greater than maximum allowed time?
        /// </summary>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static bool IsMaxProtocolLengthReached(DateTime startTime)
        {
            // A limit below one second means there is no limit. Example: a one-day limit and a
            // start 25 hours ago give 90000 >= 86400, which is true. startTime is compared with
            // local DateTime.Now.
            var limit = Instance.MaxProtocolLenghth.TotalSeconds;
            if (limit < 1) return false;

            var span = DateTime.Now.Subtract(startTime).TotalSeconds;
            return span >= limit;
        }

        /// <summary>
        /// Divides protocol length by log interval, both in seconds, and compares the result with
        /// 172800. One day at 1 s gives 86400, which is false. Three days at 1 s gives 259200,
        /// which is true. A zero interval gives infinity, which is true.
        /// </summary>
        [Ignore]
        public bool WarnLongLoading => MaxProtocolLenghth.TotalSeconds / LogInterval.TotalSeconds > 172800;
        #endregion Functions
    }
}
