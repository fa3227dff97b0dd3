/*
 * Backs the application settings screen. It pairs the app-wide settings singleton with the device
 * settings loaded through the repository and keeps the device's averaging window (AvgTime and
 * AvgPoints) in step with a fixed list of average-time selectors. It drives a unit conversion
 * table in which one source unit and value are broadcast through two delegates to every conversion
 * row. It also offers database commands (change location, backup, restore, archive, check, reset)
 * that are enabled only while no measurement is running. Language, version, download and restart
 * helpers round it out, and several commands end by relaunching the executable with
 * "_internal_restart_".
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.ViewModel.Settings
{
    public class AppSettingsViewModel : ViewModelBase
    {
        AppSettingsModel _settings;
        SettingsModel _deviceSettings;
        /// <summary>
        /// True only while InitAvgSelectors runs, so that SetAvgPoints leaves the stored device
        /// averaging untouched while the initial selector is picked.
        /// </summary>
        bool _init;
        ObservableCollection<AverageTimeSelector> _avgSelectors;
        /// <summary>
        /// Cursor over AvgSelectors that the SelectedAvgSelector setter keeps on the current
        /// selection, so SelectNextAvgSelector and ChangeAverageCommand can step to the following
        /// entry.
        /// </summary>
        IEnumerator<AverageTimeSelector> AvgSelectorEnum;
        AverageTimeSelector _selectedAvgSelector;
        List<System.Globalization.CultureInfo> _supportedLanguages;
        System.Globalization.CultureInfo _selectedLanguage;

        public AppSettingsViewModel()
        {
            Settings = AppSettingsModel.Instance;
            // The device settings come from the shared repository, so averaging changes made here
            // go to the same SettingsModel instance other code obtains through GetInstance.
            DeviceSettings = SettingsModel.GetInstance((IClientRepository)RepositoryAccess.Repo);

            // Derives AvgTime from the stored log interval and point count before the selectors
            // are built, because InitAvgSelectors picks its entry by comparing against AvgTime.
            SetAvgTimeSpan();

            //Register for Shutdown Event
            MessengerInstance.Register<PrepareShutdownMessage>(this, msg =>
            {
                if (Settings.BackupOnClose)
                {
                    //send backup confirm dialog if close is catched
                    MessengerInstance.Send<string>(null, ViewModelLocator.BackupOnCloseToken);
                }
            });

            MessengerInstance.Register<LiveMeasurementContainer>(this, container =>
            {
                _container = container;
                // The container's status gates the database commands, so their enabled state is
                // checked again when a container arrives.
                RestoreCommand.RaiseCanExecuteChanged();
                RestoreArchiveCommand.RaiseCanExecuteChanged();
                ArchiveDatabaseCommand.RaiseCanExecuteChanged();
                ChangeDatabaseCommand.RaiseCanExecuteChanged();
                BackupCommand.RaiseCanExecuteChanged();
                ResetDatabaseCommand.RaiseCanExecuteChanged();
            });

            MessengerInstance.Register<SamplerateMessage>(this, message =>
            {
                //change selector timespan if sample rate is changed
                ResetAvergeTimeAndPoints(message.LogInterval);
            });

            //User changed Namesandunits, so do average concatenation
            MessengerInstance.Register<string>(this, "NamesAndUnits", s =>
            {
                // Same formula as SetAvgTimeSpan: for example, a 2 s log interval and 30 points
                // give an AvgTime of 60 s.
                var avgSeconds = Settings.LogInterval.TotalSeconds * DeviceSettings.AvgPoints;
                DeviceSettings.AvgTime = TimeSpan.FromSeconds(avgSeconds);
            });

            //Init Average selectors
            InitAvgSelectors();

            // Depends on SupportedLanguages, so the resource list is loaded here at the latest.
            SelectedLanguage = GetSelectedLanguange();
            // Creates one row per unit ID 70 to 82 (13 values). Each row gets the draft unit with
            // that ValueID, or null if none exists, in which case the row shows NaN. Because the
            // delegate fields are passed by ref, each row's += subscribes it to this view model's
            // UnitChanged and ValueChanged.
            Conversions = new ObservableCollection<ConvertTo>(
                Enumerable.Range(70, 13).Select(i => new ConvertTo(
                        DraftUnits.Where(unit => unit.ValueID == i).FirstOrDefault(),
                        ref UnitChanged,
                        ref ValueChanged
                ))
            );

            // Setting the source to the first row's unit raises UnitChanged for all rows. Setting
            // FromValue from its default 0 to 1 then raises ValueChanged, so every row shows how
            // much of its unit equals one of that unit.
            FromUnit = Conversions.FirstOrDefault().ToUnit;
            FromValue = 1;
        }

        #region Properties

        public AppSettingsModel Settings
        {
            get { return _settings; }
            set { Set(ref _settings, value); }
        }

        public SettingsModel DeviceSettings
        {
            get => _deviceSettings;
            set => Set(ref _deviceSettings, value);
        }

        /// <summary>
        /// Moves the measurement data into timestamped copies and then restarts the application.
        /// The name suffix has the form yyyy-MM-dd_HH.mm.ss, so every copy from one run shares the
        /// same suffix, and the suffix contains no colons, which keeps it valid in folder names.
        /// </summary>
        void CreateArchive()
        {
            var result = MessageBox.Show(Properties.Resources.WarningCreateArchive, "Archiv erstellen", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                string sql;
                string date = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
                try
                {
                    // Both the success path and the catch block put the cursor back, because the
                    // dialogs that follow should not show the wait cursor.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // The table copies and deletes run inside one explicit transaction, so the
                    // catch block's ROLLBACK can undo them together if any statement fails before
                    // COMMIT.
                    sql = "BEGIN;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    // Copies all rows into a new table named with the timestamp before the
                    // original table is emptied, so the data survives under the archive name.
                    sql = $"CREATE TABLE 'DBBlobModel{date}' as select * from DBBlobModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    sql = "DELETE FROM DBBlobModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    sql = $"CREATE TABLE 'TableReferenceModel{date}' as select * from TableReferenceModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    sql = "DELETE FROM TableReferenceModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    string path = SQLDBGeneric.GetDatabasePath();
                    string imagesPath = $@"{path}\Images";
                    string imagesPathArchive = $@"{path}\Images{date}";
                    // The image folder is renamed only if it exists. A database with no images
                    // still archives without error.
                    if (Directory.Exists(imagesPath))
                        Directory.Move(imagesPath, imagesPathArchive);

                    sql = "COMMIT;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    // Runs after COMMIT because SQLite cannot VACUUM inside a transaction. It
                    // shrinks the database file after the deletions.
                    sql = "VACUUM;"; // compact db
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    Mouse.OverrideCursor = null;
                    MessageBox.Show(Properties.Resources.ArchiveSuccess);

                    // The relaunch uses the same internal argument as Restart. The current
                    // instance then shuts down.
                    Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    Mouse.OverrideCursor = null;

                    sql = "ROLLBACK";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    // The error text puts the localized archive error, the exception type and its
                    // message on separate paragraphs.
                    MessageBox.Show(string.Format("{0}\n\nType{1}\n\n{2}", Properties.Resources.ArchiveError, ex.GetType(), ex.Message));
                }

            }
        }

        #region Average selectors

        /// <summary>
        /// Recomputes AvgTime after the log interval changes. If the window would exceed two days,
        /// whole days are cut until one to two days remain, and AvgPoints shrinks in the same
        /// proportion. Example: a 60 s interval with 5040 points gives 3.5 days. Days is 3, so 2
        /// days are subtracted, leaving 129600 s (1.5 days). The ratio 1.5/3.5 turns 5040 points
        /// into 2160, and 2160 × 60 s is again 129600 s.
        /// </summary>
        void ResetAvergeTimeAndPoints(TimeSpan logInterval)
        {
            var avgSeconds = logInterval.TotalSeconds * DeviceSettings.AvgPoints;
            var avg = TimeSpan.FromSeconds(avgSeconds);

            //if over 2 days, sub one day
            if (avg > TimeSpan.FromDays(2))
            {
                // Subtracting (Days - 1) whole days leaves a result of at least one day and under
                // two. An exact 3 days becomes exactly 1 day.
                var subDays = (avg.Days - 1) * 86400;
                var subSeconds = avg.Subtract(TimeSpan.FromSeconds(subDays));
                var oldPerNew = subSeconds.TotalSeconds / avg.TotalSeconds;
                var newPoints = oldPerNew * DeviceSettings.AvgPoints;
                DeviceSettings.AvgTime = subSeconds;
                DeviceSettings.AvgPoints = (int)Math.Round(newPoints);
            }
            else
            {
                DeviceSettings.AvgTime = avg;
            }
        }

        /// <summary>
        /// The list runs in ascending time order after the None entry. That order is what lets
        /// InitSelector count thresholds to find the current entry.
        /// </summary>
        void InitAvgSelectors()
        {
            //Set init to omit SelectedChanged
            _init = true;

            //Init Collection
            AvgSelectors = new ObservableCollection<AverageTimeSelector>
            {
                new AverageTimeSelector() { Number = -1, Description = TimeDesription.None },
                new AverageTimeSelector() { Number = 1, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 2, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 5, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 10, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 15, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 30, Description = TimeDesription.Minute },
                new AverageTimeSelector() { Number = 1, Description = TimeDesription.Hour },
                new AverageTimeSelector() { Number = 2, Description = TimeDesription.Hour },
                new AverageTimeSelector() { Number = 5, Description = TimeDesription.Hour },
                new AverageTimeSelector() { Number = 10, Description = TimeDesription.Hour },
                new AverageTimeSelector() { Number = 1, Description = TimeDesription.Day }
            };

            // The first MoveNext puts the cursor on the None entry. Each threshold that AvgTime
            // reaches then advances it by one.
            AvgSelectorEnum = AvgSelectors.GetEnumerator();
            AvgSelectorEnum.MoveNext();

            foreach (var sel in AvgSelectors)
            {
                InitSelector(sel);
            }

            // Selects the largest entry not above AvgTime. For example, 7 minutes reaches the 1, 2
            // and 5 minute thresholds, three steps from None, so 5 minutes is selected. Anything
            // below one minute stays on None. Because _init is still true, the setter only
            // repositions the cursor.
            SelectedAvgSelector = AvgSelectorEnum.Current;
            _init = false;
        }

        void InitSelector(AverageTimeSelector sel)
        {
            // The None entry matches no case and keeps MaxValue, so it never advances the cursor.
            var time = TimeSpan.MaxValue;
            switch (sel.Description)
            {
                case TimeDesription.Day:
                    time = TimeSpan.FromDays(sel.Number);
                    break;
                case TimeDesription.Hour:
                    time = TimeSpan.FromHours(sel.Number);
                    break;
                case TimeDesription.Minute:
                    time = TimeSpan.FromMinutes(sel.Number);
                    break;
            }

            // Counts one step for each selector whose duration AvgTime has reached.
            if (DeviceSettings.AvgTime >= time)
                AvgSelectorEnum.MoveNext();
        }

        /// <summary>
        /// Called when the chosen entry cannot be applied. Stepping and selecting are queued on the
        /// dispatcher rather than run inline, so the new selection is set after the current
        /// SelectedAvgSelector setter call has returned.
        /// </summary>
        void SelectNextAvgSelector()
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                AvgSelectorEnum.MoveNext();
                SelectedAvgSelector = AvgSelectorEnum.Current;
            }));
        }

        public ObservableCollection<AverageTimeSelector> AvgSelectors
        {
            get => _avgSelectors;
            set => Set(ref _avgSelectors, value);
        }

        public AverageTimeSelector SelectedAvgSelector
        {
            get => _selectedAvgSelector;
            // After a real change, the setter walks a fresh enumeration up to the chosen entry,
            // keeping AvgSelectorEnum aligned with the selection, and then applies the matching
            // averaging to the device.
            set
            {
                if (Set(ref _selectedAvgSelector, value))
                {
                    AvgSelectorEnum.Reset();
                    while (AvgSelectorEnum.Current != _selectedAvgSelector)
                    {
                        AvgSelectorEnum.MoveNext();
                    }
                    //Set the Selected AvgPoints
                    SetAvgPoints();
                }
            }
        }

        /// <summary>
        /// Does nothing for a null selection or during initialisation. None means no averaging, so
        /// it uses a single point. Each time-based entry is handed to DeviceSettings as a length in
        /// minutes.
        /// </summary>
        void SetAvgPoints()
        {
            if (_selectedAvgSelector != null && !_init)
            {
                switch (_selectedAvgSelector.Description)
                {
                    case TimeDesription.None:
                        DeviceSettings.AvgPoints = 1;
                        break;
                    case TimeDesription.Day:
                        DaysToAvgPoints(_selectedAvgSelector.Number);
                        break;
                    case TimeDesription.Hour:
                        HoursToAvgPoints(_selectedAvgSelector.Number);
                        break;
                    case TimeDesription.Minute:
                        MinutesToAvgPoints(_selectedAvgSelector.Number);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Day is the last entry, so there is no next selector to fall back to. When DeviceSettings
        /// rejects the value, AvgTime is recomputed from the existing point count instead.
        /// </summary>
        void DaysToAvgPoints(int days)
        {
            // For example, one day becomes 1440 minutes. Unlike the hour and minute cases, this
            // call passes true as the third argument to DeviceSettings.SetAvgPoints.
            var sel = TimeSpan.FromDays(days).TotalMinutes;
            if (!DeviceSettings.SetAvgPoints(sel, Settings.LogInterval.TotalSeconds, true))
            {
                //no successfull setting, so go to standard average
                SetAvgTimeSpan();
            }
        }

        void SetAvgTimeSpan()
        {
            DeviceSettings.AvgTime = TimeSpan.FromSeconds(Settings.LogInterval.TotalSeconds * DeviceSettings.AvgPoints);
        }

        void HoursToAvgPoints(int hours)
        {
            // For example, 2 hours becomes 120 minutes. A rejected value moves the selection on to
            // the next longer entry, which applies itself in turn.
            var sel = TimeSpan.FromHours(hours).TotalMinutes;
            if (!DeviceSettings.SetAvgPoints(sel, Settings.LogInterval.TotalSeconds))
            {
                //no successfull setting, select next
                SelectNextAvgSelector();
            }
        }

        void MinutesToAvgPoints(int minutes)
        {
            // Minute entries already hold their value in minutes, so no conversion is needed.
            if (!DeviceSettings.SetAvgPoints(minutes, Settings.LogInterval.TotalSeconds))
            {
                //no successfull setting, select next
                SelectNextAvgSelector();
            }
        }
        #endregion

        /// <summary>
        /// Built once from App.GetResourceNames on first access and reused afterwards.
        /// </summary>
        public List<System.Globalization.CultureInfo> SupportedLanguages => _supportedLanguages ?? (_supportedLanguages = new List<System.Globalization.CultureInfo>(App.GetResourceNames()));

        public System.Globalization.CultureInfo SelectedLanguage
        {
            get => _selectedLanguage;
            set { Set(ref _selectedLanguage, value); }
        }

        /// <summary>
        /// Matches the current culture first by full name, then by two-letter language code alone,
        /// so a regional variant still finds its base language. If neither matches, the result is
        /// null.
        /// </summary>
        System.Globalization.CultureInfo GetSelectedLanguange()
        {
            var supportedLanguages = SupportedLanguages;
            var currentCI = App.GetCultureInfo();
            var selectedLanguage = supportedLanguages.FirstOrDefault(ci => ci.Name.Equals(currentCI.Name));
            if (selectedLanguage == null)
                selectedLanguage = supportedLanguages.FirstOrDefault(ci => ci.TwoLetterISOLanguageName.Equals(currentCI.TwoLetterISOLanguageName));
            return selectedLanguage;
        }

        public List<UnitDataUnit> DraftUnits
        {
            get => _draftUnits;
        }

        /// <summary>
        /// The view model invokes this delegate with the source unit's ValueID, and every ConvertTo
        /// row subscribes to it.
        /// </summary>
        public delegate void UnitChangedHandler(int unitId);

        /// <summary>
        /// One row of the conversion table. It receives the shared source unit ID and value through
        /// the two delegates it subscribed to in its constructor, and converts them into its own
        /// ToUnit.
        /// </summary>
        public class ConvertTo : ObservableObject
        {
            int _fromUnitId;
            double _fromValue;
            UnitDataUnit _toUnit;
            double _toValue;

            public ConvertTo(ref UnitChangedHandler fromUnitChanged, ref ValueChangedHandler fromValueChanged)
            {
                // These += operations act on the caller's delegate variables because they are
                // passed by ref. Without ref, only local copies would change and the row would
                // receive no updates.
                fromUnitChanged += OnFromUnitChanged;
                fromValueChanged += OnFromValueChanged;
            }

            public ConvertTo(UnitDataUnit toUnitId, ref UnitChangedHandler fromUnitChanged, ref ValueChangedHandler fromValueChanged) : this(ref fromUnitChanged, ref fromValueChanged)
            {
                ToUnit = toUnitId;
            }

            void OnFromUnitChanged(int unitId)
            {
                _fromUnitId = unitId;
                DoConvert();
            }

            void OnFromValueChanged(double value)
            {
                _fromValue = value;
                DoConvert();
            }

            public UnitDataUnit ToUnit
            {
                get => _toUnit; set
                {
                    // Changing the target unit converts the last received source value at once.
                    if (Set(ref _toUnit, value))
                    {
                        DoConvert();
                    }
                }
            }

            public double ToValue
            {
                get => _toValue;
                // Any write is followed by DoConvert, which writes the computed value back.
                // ToValue therefore always follows the source, and a typed value is replaced. The
                // second write sees an unchanged value and stops there.
                set
                {
                    if (Set(ref _toValue, value))
                    {
                        DoConvert();
                    }
                }
            }

            /// <summary>
            /// Shows NaN whenever no conversion is possible, for example before a source unit
            /// arrives or when the target unit is missing.
            /// </summary>
            void DoConvert()
            {
                if (Convert(_fromUnitId, ToUnit?.ValueID, _fromValue) is double newValue)
                {
                    ToValue = newValue;
                }
                else
                {
                    ToValue = double.NaN;
                }
            }

            double? Convert(int? from, int? to, double value)
            {
                try
                {
                    // An ID of 0 is the default for a row that has not yet received a source unit,
                    // so it is treated like a missing unit.
                    if (from == null || from == 0 || to == null || to == 0)
                    {
                        return null;
                    }
                    // Any exception from the converter is turned into null, and therefore into
                    // NaN, instead of reaching the UI.
                    return UnitConverter.Convert((int)from, (int)to, value);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }


        public delegate void ValueChangedHandler(double value);

        /// <summary>
        /// Every ConvertTo row adds itself to these two delegates, so one invocation updates all
        /// rows.
        /// </summary>
        public UnitChangedHandler UnitChanged;
        public ValueChangedHandler ValueChanged;

        UnitDataUnit _fromUnit;
        double _fromValue;

        public UnitDataUnit FromUnit
        {
            get => _fromUnit;
            set
            {
                if (Set(ref _fromUnit, value))
                {
                    // Only an actual change is broadcast, so rows are not recalculated when the
                    // same unit is selected again.
                    UnitChanged?.Invoke(_fromUnit.ValueID);
                }
            }
        }

        public double FromValue
        {
            get => _fromValue;
            set
            {
                if (Set(ref _fromValue, value))
                {
                    ValueChanged?.Invoke(_fromValue);
                }
            }
        }

        public ObservableCollection<ConvertTo> Conversions { get; set; }

        /// <summary>
        /// A new RelayCommand is created on each access of this property.
        /// </summary>
        public RelayCommand AddConversion => new RelayCommand(() =>
        {
            var newConversion = new ConvertTo(ref UnitChanged, ref ValueChanged);
            // The new row targets the unit ID after the last row's target. For example, a last row
            // on 82 gives 83. If there is no last row or it has no unit, 77 is used.
            var newToUnitId = Conversions.LastOrDefault()?.ToUnit != null ? Conversions.LastOrDefault().ToUnit.ValueID + 1 : 77;
            newConversion.ToUnit = DraftUnits.Where(unit => unit.ValueID == newToUnitId).FirstOrDefault();
            // Re-sends the current source unit and value to all subscribers, including the new
            // row, so it shows a result before it is added to the list.
            UnitChanged?.Invoke(_fromUnit.ValueID);
            ValueChanged?.Invoke(_fromValue);
            Conversions.Add(newConversion);
        });

        public RelayCommand RemoveConversion => new RelayCommand(() =>
        {
            // An empty list is left as it is.
            if (Conversions.Count < 1)
                return;
            Conversions.RemoveAt(Conversions.Count - 1);
        });

        #endregion

        #region Commands

        /// <summary>
        /// Loaded by a field initializer, which runs before the constructor body, so DraftUnits is
        /// ready when Conversions is built. The culture tag has its dashes replaced, for example
        /// "de-DE" becomes "de_DE".
        /// </summary>
        readonly List<UnitDataUnit> _draftUnits = SELROVIA.DADEx.XmlResources.XmlRessourceFactory.Instance
            .GetResourceModelForDevice(null, System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.Replace("-", "_")).UnitLoader.XMLFields.Unit.ToList();

        /// <summary>
        /// Stays null until the first LiveMeasurementContainer message.
        /// DatabaseInteractionCanExecute treats null as "no measurement running".
        /// </summary>
        LiveMeasurementContainer _container = null;
        public static string ServerPath => SQLDBGeneric.ServerDatabasePath;

        public string Version
        {
            get
            {
                // When the application is network deployed, the deployment version is shown.
                // Otherwise the executing assembly's version is shown, in both cases as four
                // parts.
                return System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed
                    ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString(4)
                    : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
            }
        }

        DownloadHelper _download;
        /// <summary>
        /// Created on first access and given Restart as its callback.
        /// </summary>
        public DownloadHelper Download => _download ?? (_download = new DownloadHelper(Restart));

        /// <summary>
        /// Unregisters this instance from ShutDownMessage before shutting down. The Exit handler is
        /// attached before Shutdown is called, so the executable relaunches with
        /// "_internal_restart_" as the process exits, provided its location is known.
        /// </summary>
        void Restart()
        {
            MessengerInstance.Unregister<ShutDownMessage>(this);

            Application.Current.Exit += (s, a) =>
            {
                if (!string.IsNullOrEmpty(Application.ResourceAssembly.Location))
                {
                    Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                }
            };

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Shows a Retry/Cancel box whose buttons are relabelled Override and Use existing while it
        /// is open. Both paths remove the labels again afterwards. A true result means the caller
        /// must stop, because Restart has already been requested.
        /// </summary>
        bool SetMessageBoxDirExits(string message)
        {
            System.Windows.Forms.MessageBoxManager.Retry = Resources.Override;
            System.Windows.Forms.MessageBoxManager.Cancel = Resources.UseExisting;
            System.Windows.Forms.MessageBoxManager.Register();
            var res = System.Windows.Forms.MessageBox.Show(null, message, Resources.ChangeLoc, System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Warning);
            if (res == System.Windows.Forms.DialogResult.Cancel)
            {
                System.Windows.Forms.MessageBoxManager.Unregister();
                Restart();
                // The caller has already switched the path setting, so after the restart the
                // application uses the files that were already in the target folder.
                return true; // changes have been discarded, no further saving required
            }
            else
            {
                System.Windows.Forms.MessageBoxManager.Unregister();
                return false; // changes have been committed
            }
        }

        #region Database

        /// <summary>
        /// Database actions are allowed before any container has arrived, or while its status is
        /// Stopping (device idle) or Stopped.
        /// </summary>
        bool DatabaseInteractionCanExecute() => (_container == null || _container.MeasureStatus == Status.Stopping || _container.MeasureStatus == Status.Stopped);

        RelayCommand _changeDatabaseCommand;
        /// <summary>
        /// Copies the local database folder into a chosen server location and restarts.
        /// GetDatabasePath depends on ServerDatabasePath, which is why the path is read before and
        /// after the setting changes. The command is offered only while no server path is set and
        /// no measurement is running.
        /// </summary>
        public RelayCommand ChangeDatabaseCommand => _changeDatabaseCommand ?? (_changeDatabaseCommand = new RelayCommand(() =>
        {
            using (var fd = new System.Windows.Forms.FolderBrowserDialog
            {
                RootFolder = Environment.SpecialFolder.MyComputer,
                SelectedPath = !string.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) ? SQLDBGeneric.ServerDatabasePath : Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                ShowNewFolderButton = true
            })
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //copy to new directory
                    var currentPath = SQLDBGeneric.GetDatabasePath();
                    // From here on the new location is stored, even if the user later keeps the
                    // existing files there.
                    SQLDBGeneric.ServerDatabasePath = fd.SelectedPath;
                    var newPath = SQLDBGeneric.GetDatabasePath();

                    if (Directory.Exists(newPath))
                    {
                        var message = Resources.DirectoryExists + "\n" + Resources.OverrideFiles;
                        if (SetMessageBoxDirExits(message))
                            return;
                    }
                    else
                    {
                        Directory.CreateDirectory(newPath);
                    }
                    // The final true argument lets the copy overwrite files in the target, which
                    // is what "Override" in the dialog leads to.
                    Tools.Extension.DirectoryHelper.Copy(currentPath, newPath, true);
                    Restart();
                }
            }
        }, () => string.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute(), false));

        RelayCommand _backupCommand;
        /// <summary>
        /// The dialog opens at the stored backup path. The backup is created only if a folder is
        /// confirmed.
        /// </summary>
        public RelayCommand BackupCommand => _backupCommand ?? (_backupCommand = new RelayCommand(async () =>
        {
            using (var fd = FileHelper.OpenFolderBrowserDialog(Settings.BackupPath))
            {
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    await BackupHelper.CreateBackupAsync(fd.SelectedPath);
                }
            }
        }, DatabaseInteractionCanExecute));

        RelayCommand _restoreCommand;
        public RelayCommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new RelayCommand(async () =>
        {
            using (var fd = new System.Windows.Forms.OpenFileDialog())
            {
                if (!string.IsNullOrEmpty(Settings.BackupPath))
                    fd.InitialDirectory = Settings.BackupPath;
                fd.Filter = Resources.ZIPFilter;
                fd.RestoreDirectory = true;
                if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The application restarts only if the restore reports success. Otherwise it
                    // keeps running on the current data.
                    if (await BackupHelper.RestoreBackupAsync(fd.FileName))
                        Restart();
                }
            }
        }, DatabaseInteractionCanExecute));

        public RelayCommand CheckCommand => new RelayCommand(async () =>
        {
            // The wait cursor is set before the question dialog and is cleared only after the
            // check has finished.
            Mouse.OverrideCursor = Cursors.Wait;
            var result = MessageBox.Show("Optimize database? (optional)\nCAUTION: This can take a while!", "Database", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // The check result is read as 0 for no errors, 1 for repaired and -1 for failure. Any
            // other value shows nothing.
            switch (await RepositoryAccess.Repo.CheckDatabase(result == MessageBoxResult.Yes))
            {
                case 0:
                    MessageBox.Show("No errors found", "Database");
                    break;
                case 1:
                    // After a repair, the measurement lists are told to reload, because their data
                    // may have changed.
                    MessengerInstance.Send<object>(new object(), ViewModelLocator.ReloadMeasurements);
                    MessageBox.Show("Database repaired", "Database");
                    break;
                case -1:
                    MessageBox.Show("Database error", "Database");
                    break;
                default:
                    break;
            }
            Mouse.OverrideCursor = null;
        });

        RelayCommand _restoreArchiveCommand;
        public RelayCommand RestoreArchiveCommand => _restoreArchiveCommand ?? (_restoreArchiveCommand = new RelayCommand(() =>
        {
            var result = MessageBox.Show(Properties.Resources.WarningRestoreArchive, "Achtung", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.No)
                return;

            // Only sends the selectArchive message. The receiver of that token does the archive
            // selection, and this command does no database work itself.
            MessengerInstance.Send("dummydata", "selectArchive");
        }, DatabaseInteractionCanExecute));

        public RelayCommand SearchCommand => new RelayCommand(() =>
        {
            var fd = FileHelper.OpenFolderBrowserDialog(Settings.BackupPath);

            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.BackupPath = fd.SelectedPath;
            }
        });

        RelayCommand _resetDatabaseCommand;
        /// <summary>
        /// This is the reverse of ChangeDatabaseCommand. Clearing ServerDatabasePath makes
        /// GetDatabasePath return the local location again, the server data is copied there and the
        /// application restarts. It is offered only while a server path is set.
        /// </summary>
        public RelayCommand ResetDatabaseCommand => _resetDatabaseCommand ?? (_resetDatabaseCommand = new RelayCommand(() =>
        {
            if (!string.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath))
            {
                var currentPath = SQLDBGeneric.GetDatabasePath();
                SQLDBGeneric.ServerDatabasePath = string.Empty;
                var newPath = SQLDBGeneric.GetDatabasePath();

                if (Directory.Exists(newPath))
                {
                    var message = Resources.DirectoryExists + "\n" + Resources.OverrideFiles;
                    if (SetMessageBoxDirExits(message))
                        return;
                }
                else
                {
                    Directory.CreateDirectory(newPath);
                }
                Tools.Extension.DirectoryHelper.Copy(currentPath, newPath, true);
                Restart();
            }
        }, () => !string.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute(), false));

        #endregion

        public RelayCommand RemoteSupportCommand => new RelayCommand(() =>
        {
            try
            {
                // Any failure to start the program, such as the executable not being found, is
                // caught and shown with its message.
                Process.Start("quickassist.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Remote support:" + ex.Message + "\n\nRemote Support needs Windows 10 Version 1709");
            }
        });

        public RelayCommand OpenPlaceholderSelectionCommand => new RelayCommand(() =>
        {
            using (var c = new System.Windows.Forms.OpenFileDialog())
            {
                // The filter accepts .docx templates, and the dialog opens in the template folder.
                c.Filter = "PDF Vorlagen (*.docx)|*.docx";
                c.InitialDirectory = Docx2PDF.PDFHelpers.PathDocxTemplates;
                c.ValidateNames = false;

                if (c.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Opens the chosen template with its associated program and then shows the
                    // placeholder list as a modal window.
                    Process.Start(c.FileName);

                    PlaceholderSelectionView pView = new PlaceholderSelectionView();
                    pView.ShowDialog();
                }
            }
        });

        /// <summary>
        /// Archiving is offered only for the local database, and only while no measurement is
        /// running.
        /// </summary>
        public RelayCommand ArchiveDatabaseCommand => _archiveDatabaseCommand ?? (_archiveDatabaseCommand = new RelayCommand(CreateArchive, () => string.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute(), false));
        RelayCommand _archiveDatabaseCommand;

        public RelayCommand ChangeAverageCommand => new RelayCommand(() =>
        {
            //if the user says he not need average point, set the value to one, disable selection
            if (DeviceSettings.AvgPointsAvailable)
            {
                DeviceSettings.AvgPoints = 1;
                // Clearing the selection skips SetAvgPoints because the selection is null. The
                // cursor is then reset to before the first entry.
                SelectedAvgSelector = null;
                AvgSelectorEnum.Reset();
            }
            else
            {
                // After the reset done by the other branch, this step reaches None and the queued
                // step in SelectNextAvgSelector reaches the 1-minute entry. Selecting it applies
                // one minute of averaging again.
                AvgSelectorEnum.MoveNext();
                SelectNextAvgSelector();
            }
        });

        public RelayCommand ShowLicenseInfoCommand => new RelayCommand(() =>
        {
            MessengerInstance.Send("LicenseInfo", ViewModelLocator.LicenseWindowToken);
        });

        /// <summary>
        /// Restores the default log interval of one second.
        /// </summary>
        public RelayCommand ResetTimeControlCommand => new RelayCommand(() => Settings.LogInterval = TimeSpan.FromSeconds(1));

        public RelayCommand ResetTimeControlMMHHCommand => new RelayCommand(() => Settings.DefaultTimeAxisLength = TimeSpan.FromMinutes(5));

        public RelayCommand ResetTimeContolMaxCommand => new RelayCommand(() => Settings.MaxProtocolLenghth = TimeSpan.FromDays(1));

        public RelayCommand ResetTimedMeasureControlCommand => new RelayCommand(() =>
        {
            Settings.TimedMeasurement = TimeSpan.FromSeconds(0);
        });

        public RelayCommand SetAsDefaultCommand => new RelayCommand(() =>
        {
            App.SetCultureInfo(_selectedLanguage);
            MessageBox.Show(Resources.PleaseRestartSoThatYourLanguageChangescanTakeAffect);
        });

        public RelayCommand ResetLanguageCommand => new RelayCommand(() =>
        {
            App.SetCultureInfo(null);
            MessageBox.Show(Resources.PleaseRestartSoThatYourLanguageChangescanTakeAffect);
        });

        /// <summary>
        /// The parameter chooses the draft setting to reset: 0 sets Draft to Pa, 1 sets Draft1 to
        /// mbar, and any other value changes nothing.
        /// </summary>
        public RelayCommand<int> ResetDraftCommand => new RelayCommand<int>((draft) =>
        {
            switch (draft)
            {
                case 0:
                    DeviceSettings.Draft = EUnitConvertDraft.Pa;
                    break;

                case 1:
                    DeviceSettings.Draft1 = EUnitConvertDraft.mbar;
                    break;
            }
        });

        /// <summary>
        /// Toggles modbus logging
        /// </summary>
        public RelayCommand EnableLoggingCommand => new RelayCommand(async () =>
        {
            // ToogleLog returns the new logging state, which is then reported to the user.
            var enabled = await Tools.Helper.FileHelper.ToogleLog();
            MessageBox.Show("Modbus logging " + (enabled ? "enabled" : "disabled"), "Log");
        });

        #endregion
    }
}
