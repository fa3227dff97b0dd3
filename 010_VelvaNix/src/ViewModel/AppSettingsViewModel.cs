/*
 * Backs the application settings screen. It exposes the shared application settings and the
 * repository's device settings, turns a fixed list of averaging durations into an averaging point
 * count, and runs commands that move, back up, restore, archive or reset the database. One
 * enumerator, AvgSelectorEnum, serves as a cursor into the duration list. The SelectedAvgSelector
 * setter moves it to the chosen entry, and SelectNextAvgSelector steps it forward when a duration
 * cannot be applied. Messenger handlers registered in the constructor react to shutdown,
 * measurement state, sample-rate changes and the "NamesAndUnits" token. Most database operations
 * end in Restart, which relaunches the executable with "_internal_restart_" and shuts the current
 * instance down.
 */
using ClientModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.DataBase;
using VelvaNix.Helper;
using VelvaNix.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using VelvaNix.Docx2PDF;
using VelvaNix.Message;
using VelvaNix.Properties;
using VelvaNix.View;
using Tools.Extension;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// ViewModelBase supplies Set, which returns true only when the stored value actually changed
    /// and then raises PropertyChanged, and MessengerInstance, which the constructor uses to
    /// receive messages from other parts of the application.
    /// </summary>
    public class AppSettingsViewModel : ViewModelBase
    {
        #region public fiels

        private AppSettingsModel _settings;
        
        /// <summary>
        /// Holds AvgPoints and AvgTime, the two values the averaging logic keeps consistent:
        /// AvgTime is the log interval in seconds multiplied by AvgPoints.
        /// </summary>
        private SettingsModel _deviceSettings;
        /// <summary>
        /// True only while InitAvgSelectors runs, so that choosing the initial selector does not
        /// make SetAvgPoints overwrite the stored point count.
        /// </summary>
        private bool _init;
        private ObservableCollection<AverageTimeSelector> _avgSelectors;
        /// <summary>
        /// Cursor into AvgSelectors that marks the current duration; it is created from the
        /// collection built in InitAvgSelectors and advanced or reset by the selector logic and
        /// ChangeAverageCommand.
        /// </summary>
        private IEnumerator<AverageTimeSelector> AvgSelectorEnum;
        private AverageTimeSelector _selectedAvgSelector;
        private List<CultureInfo> _supportedLanguages;
        private CultureInfo _selectedLanguage;

        #endregion

        /// <summary>
        /// Settings and DeviceSettings are assigned first because SetAvgTimeSpan and
        /// InitAvgSelectors both read them. SetAvgTimeSpan runs before InitAvgSelectors so that the
        /// selector matching uses an AvgTime derived from the current point count.
        /// </summary>
        public AppSettingsViewModel()
        {
            Settings = AppSettingsModel.Instance;
            DeviceSettings = SettingsModel.GetInstance(RepositoryAccess.Repo);
            SetAvgTimeSpan();
            
            // On shutdown this asks another receiver to back up, by sending a null string under
            // BackupOnCloseToken when BackupOnClose is set. Restart unregisters this handler, so a
            // restart does not trigger that backup.
            MessengerInstance.Register<ShutDownMessage>(this, msg =>
            {
                if (Settings.BackupOnClose)
                {
                    MessengerInstance.Send<string>(null, ViewModelLocator.BackupOnCloseToken);
                }
            });

            MessengerInstance.Register<LiveMeasurementContainer>(this, container =>
            {
                // DatabaseInteractionCanExecute reads the stored container's MeasureStatus, so
                // keeping the latest container is what lets the commands below enable or disable
                // themselves.
                _container = container;
                // The enabled state of all database commands is refreshed here.
                RestoreCommand.RaiseCanExecuteChanged();
                RestoreArchiveCommand.RaiseCanExecuteChanged();
                ArchiveDatabaseCommand.RaiseCanExecuteChanged();
                ChangeDatabaseCommand.RaiseCanExecuteChanged();
                BackupCommand.RaiseCanExecuteChanged();
                ResetDatabaseCommand.RaiseCanExecuteChanged();

            });
            MessengerInstance.Register<SamplerateMessage>(this, message =>
            {
                // A new log interval changes the duration covered by the existing point count, so
                // AvgTime is recalculated and capped.
                ResetAvergeTimeAndPoints(message.LogInterval);
            });

            MessengerInstance.Register<string>(this, "NamesAndUnits", s =>
            {
                // Same product as in SetAvgTimeSpan: with a 10 s log interval and 30 points,
                // AvgTime becomes 300 s, or 5 minutes.
                var newAvgTime = Settings.LogInterval.TotalSeconds * DeviceSettings.AvgPoints;

                DeviceSettings.AvgTime = TimeSpan.FromSeconds(newAvgTime);
            });

            InitAvgSelectors();
            SelectedLanguage = GetSelectedLanguange();
        }

        #region properties

        public AppSettingsModel Settings
        {
            get { return _settings; }
            set { Set(ref _settings, value); }
        }


        public SettingsModel DeviceSettings
        {
            get { return _deviceSettings; }
            set { Set(ref _deviceSettings, value); }
        }

        #endregion

        /// <summary>
        /// Archives the measurement data after a yes/no warning. Inside one transaction it copies
        /// DBBlobModel and TableReferenceModel into new tables that carry a timestamp suffix and
        /// empties the originals. It also renames the Images folder with the same suffix, commits,
        /// compacts the file, and restarts the application. If any step throws, ROLLBACK is sent
        /// and the error type and message are shown.
        /// </summary>
        private void CreateArchive()
        {
            var res = System.Windows.Forms.MessageBox.Show(Resources.WarningCreateArchive, "Archiv erstellen", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == System.Windows.Forms.DialogResult.Yes)
            { 
                string sql;
                // The same suffix names both archive tables and the image folder, which keeps one
                // archive's parts together. Because the suffix contains hyphens and dots, the
                // table names are wrapped in single quotes.
                string datum = DateTime.Now.ToString("yyyy-MM-dd_HH.mm.ss");
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    sql = "BEGIN;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    sql = "CREATE TABLE 'DBBlobModel" + datum + "' as select * from DBBlobModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    sql = "DELETE FROM DBBlobModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    sql = "CREATE TABLE 'TableReferenceModel" + datum + "' as select * from TableReferenceModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    sql = "DELETE FROM TableReferenceModel;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);

                    // Images umbenennen
                    string DatabasePath = SQLDBGeneric.GetDatabasePath();
                    string ImagesOrigPath = DatabasePath + "\\Images";
                    string ImagesArchivePath = DatabasePath + "\\Images" + datum;
                    if (Directory.Exists(ImagesOrigPath))
                        Directory.Move(ImagesOrigPath, ImagesArchivePath);

                    sql = "COMMIT;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    // VACUUM runs after COMMIT because SQLite does not allow it inside a
                    // transaction. It gives back the space freed by the two DELETE statements.
                    sql = "VACUUM;";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql); 
                    Mouse.OverrideCursor = Cursors.Arrow;
                    MessageBox.Show(Resources.ArchiveSuccess);

                    // The archived data is no longer in the working tables, so the application
                    // relaunches itself with the internal restart argument and then shuts down.
                    Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                    Application.Current.Shutdown();
                }
                catch (Exception ex)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    sql = "ROLLBACK";
                    ((SQLRepository)RepositoryAccess.Repo).ExecuteQuery(sql);
                    MessageBox.Show(Resources.ArchiveError + "\n\nType" + ex.GetType() + "\n\n" + ex.Message);
                }
            }

        }
        /// <summary>
        /// Recalculates AvgTime as log interval times AvgPoints and keeps it at 2 days or less.
        /// Above 2 days, whole days are removed until between 1 and 2 days remain, and the point
        /// count is scaled by the same ratio. Example: 60 s and 5040 points give 302400 s (3.5
        /// days); Days is 3, so 2 days (172800 s) are subtracted, leaving 129600 s; the factor is
        /// about 0.4286, and 5040 × 0.4286 rounds to 2160 points, which again gives 129600 s.
        /// </summary>
        private void ResetAvergeTimeAndPoints(TimeSpan logInterval)
        {
            var newAvgTime = TimeSpan.FromSeconds(logInterval.TotalSeconds * DeviceSettings.AvgPoints);
            if (newAvgTime > TimeSpan.FromDays(2))
            {
                var newtemptimespan = (newAvgTime.Days - 1) * 86400;
                var temptimespan = newAvgTime.Subtract(TimeSpan.FromSeconds(newtemptimespan));

                var factor = temptimespan.TotalSeconds / newAvgTime.TotalSeconds;
                var avgpoints = factor * DeviceSettings.AvgPoints;

                DeviceSettings.AvgTime = temptimespan;
                DeviceSettings.AvgPoints = (int)Math.Round(avgpoints);
            }
            else
            {
                DeviceSettings.AvgTime = newAvgTime;
            }


        }


        #region AvgTime
        /// <summary>
        /// Builds 12 selectors in ascending order and places the cursor on the largest one whose
        /// duration does not exceed the current AvgTime. MoveNext first puts the cursor on None,
        /// and each InitSelector call then advances it once for every duration ≤ AvgTime. Example:
        /// 7 minutes advances past 1, 2 and 5 minutes and stops on 5 minutes; anything under 1
        /// minute stays on None, and 1 day or more stops on the last entry.
        /// </summary>
        private void InitAvgSelectors()
        {
            _init = true;
            AvgSelectors = new ObservableCollection<AverageTimeSelector>()
            {
                new AverageTimeSelector() {Number = -1, Description = TimeDesription.None},
                new AverageTimeSelector() {Number = 1, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 2, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 5, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 10, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 15, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 30, Description = TimeDesription.Minute},
                new AverageTimeSelector() {Number = 1, Description = TimeDesription.Hour},
                new AverageTimeSelector() {Number = 2, Description = TimeDesription.Hour},
                new AverageTimeSelector() {Number = 5, Description = TimeDesription.Hour},
                new AverageTimeSelector() {Number = 10, Description = TimeDesription.Hour},
                new AverageTimeSelector() {Number = 1, Description = TimeDesription.Day},
            };
            AvgSelectorEnum = AvgSelectors.GetEnumerator();
            AvgSelectorEnum.MoveNext();
            foreach (var avgSelector in AvgSelectors)
            {
                InitSelector(avgSelector);
            }

            SelectedAvgSelector = AvgSelectorEnum.Current;
            _init = false;
        }

        /// <summary>
        /// None matches no case, so its span stays TimeSpan.MaxValue and never advances the cursor.
        /// The other entries advance it when AvgTime reaches their duration.
        /// </summary>
        private void InitSelector(AverageTimeSelector sel)
        {
            var timeSpan = TimeSpan.MaxValue;
            switch (sel.Description)
            {
                case TimeDesription.Day:
                    timeSpan = TimeSpan.FromDays(sel.Number);
                    break;
                case TimeDesription.Hour:
                    timeSpan = TimeSpan.FromHours(sel.Number);
                    break;
                case TimeDesription.Minute:
                    timeSpan = TimeSpan.FromMinutes(sel.Number);
                    break;
            }

            if (DeviceSettings.AvgTime >= timeSpan)
                AvgSelectorEnum.MoveNext();
        }
        private void SelectNextAvgSelector()
        {
            // The change is queued on the current thread's dispatcher rather than applied at once.
            // This lets the selection that just failed finish being set before the cursor moves on
            // to the next longer duration and selects it.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                AvgSelectorEnum.MoveNext();
                SelectedAvgSelector = AvgSelectorEnum.Current;
            }));
        }
        private LiveMeasurementContainer _container = null;
        /// <summary>
        /// Replacing this collection without also replacing AvgSelectorEnum leaves the cursor
        /// pointing into the old list.
        /// </summary>
        public ObservableCollection<AverageTimeSelector> AvgSelectors
        {
            get { return _avgSelectors; }
            set { Set(ref _avgSelectors, value); }
        }

        public AverageTimeSelector SelectedAvgSelector
        {
            get { return _selectedAvgSelector; }
            set
            {
                // Only a real change moves on. The cursor is then reset and stepped until its
                // Current is the new value, which keeps it in step with selections made in the UI.
                // For null, Reset already leaves Current null, so no step is taken.
                if (Set(ref _selectedAvgSelector, value))
                {
                    AvgSelectorEnum.Reset();
                    while (AvgSelectorEnum.Current != _selectedAvgSelector)
                        AvgSelectorEnum.MoveNext();

                    SetAvgPoints();
                }
            }
        }
        /// <summary>
        /// Converts the chosen duration into points, except during initialisation or with no
        /// selection. None means one point, which is no averaging.
        /// </summary>
        private void SetAvgPoints()
        {
            if (_selectedAvgSelector != null && !_init)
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
                }
        }

        /// <summary>
        /// One day is passed as 1440 minutes, together with the log interval in seconds and a true
        /// flag. Day is the last entry, so when DeviceSettings rejects it the code does not move to
        /// a next selector; it recalculates AvgTime from the points that remain.
        /// </summary>
        private void DaysToAvgPoints(int days)
        {
            var totalMinutes = TimeSpan.FromDays(days).TotalMinutes;
            if (!DeviceSettings.SetAvgPoints(totalMinutes, Settings.LogInterval.TotalSeconds, true))
            {
                SetAvgTimeSpan();
            }

        }
        private void SetAvgTimeSpan()
        {
            // Example: a 2 s log interval with 150 points gives an AvgTime of 300 s.
            DeviceSettings.AvgTime = TimeSpan.FromSeconds(Settings.LogInterval.TotalSeconds * DeviceSettings.AvgPoints);
        }
        private void HoursToAvgPoints(int hours)
        {
            // Hours are converted to minutes, so 2 hours are passed as 120. If DeviceSettings
            // rejects them, the next longer selector is tried.
            var totalMinutes = TimeSpan.FromHours(hours).TotalMinutes;
            if (!DeviceSettings.SetAvgPoints(totalMinutes, Settings.LogInterval.TotalSeconds))
            {
                SelectNextAvgSelector();
            }
        }
        private void MinutesToAvgPoints(int minutes)
        {
            // Minutes need no conversion. A rejected value moves on to the next selector in the
            // same way as for hours.
            if (!DeviceSettings.SetAvgPoints(minutes, Settings.LogInterval.TotalSeconds))
                SelectNextAvgSelector();
        }

        #endregion AvgTime




        #region Localization

        /// <summary>
        /// Built once, from App.GetResourceNames, on first read, and cached afterwards.
        /// </summary>
        public List<CultureInfo> SupportedLanguages => _supportedLanguages ?? (_supportedLanguages = new List<CultureInfo>(App.GetResourceNames()));

        public CultureInfo SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { Set(ref _selectedLanguage, value); }
        }

        /// <summary>
        /// First looks for a supported culture whose full name matches the current culture. Failing
        /// that, it accepts any supported culture with the same two-letter language, so a current
        /// "de-AT" could match a supported "de-DE". It returns null when neither matches.
        /// </summary>
        private CultureInfo GetSelectedLanguange()
        {
            var cis = SupportedLanguages;
            var currentCI = App.GetCultureInfo();
            var result = cis.FirstOrDefault(ci => ci.Name.Equals(currentCI.Name));
            if (result == null)
                result = cis.FirstOrDefault(ci => ci.TwoLetterISOLanguageName.Equals(currentCI.TwoLetterISOLanguageName));
            return result;
        }

        #endregion

        /// <summary>
        /// Pfad angezeigt mit Datenbank
        /// </summary>
        public static string ServerPath => SQLDBGeneric.ServerDatabasePath;

        /// <summary>
        /// A network-deployed (ClickOnce) install reports its deployment version and other installs
        /// report the assembly version. Both are formatted with four components.
        /// </summary>
        public string Version
        {
            get
            {
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                {
                    return System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString(4);
                }
                else
                {
                    return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
                }
            }
        }

        #region download update

        private DownloadHelper _download;
        /// <summary>
        /// Created on first access and given Restart as its callback.
        /// </summary>
        public DownloadHelper Download => _download ?? (_download = new DownloadHelper(Restart));

        /// <summary>
        /// The ShutDownMessage handler is removed first so that the backup-on-close request is not
        /// sent. The new process is started from the Exit event, which runs once the current
        /// instance is shutting down, and only when an assembly location is known.
        /// </summary>
        private void Restart()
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



        #endregion download update

        #region Datenbank
        /// <summary>
        /// Relabels the Retry and Cancel buttons as Override and UseExisting for one dialog, then
        /// unregisters the relabelling in both branches. UseExisting restarts at once and returns
        /// true so the caller skips copying. Override returns false, and the caller then copies the
        /// old database folder over the existing one.
        /// </summary>
        private bool SetMessageBoxDirExits(string message)
        {
            MessageBoxManager.Retry = Resources.Override;
            MessageBoxManager.Cancel = Resources.UseExisting;
            MessageBoxManager.Register();
            if (System.Windows.Forms.MessageBox.Show(null, message, Resources.ChangeLoc, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Cancel)
            {
                MessageBoxManager.Unregister();
                Restart();
                return true;
            }
            else
            {
                MessageBoxManager.Unregister();
                return false;
            }
        }

        /// <summary>
        /// Database commands are allowed before any measurement container has arrived, and
        /// afterwards only while the status is NoMeasurement or Loggerstop.
        /// </summary>
        private bool DatabaseInteractionCanExecute()
        {
            return _container == null || _container.MeasureStatus == DadexModels.Model.Status.NoMeasurement || _container.MeasureStatus == DadexModels.Model.Status.Loggerstop;
        }

        #endregion

        #region commands

        #region Datenbank-commands

        /// <summary>
        /// Moves the database to a folder the user picks. It is enabled only while no server path
        /// is set. The old path is read before ServerDatabasePath changes, so GetDatabasePath
        /// returns the old location first and the new one after. A cancelled dialog changes
        /// nothing.
        /// </summary>
        public RelayCommand ChangeDatabaseCommand => _changeDatabaseCommand ?? (_changeDatabaseCommand = new RelayCommand(() =>
        {
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (!String.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath))
                    folderBrowserDialog.SelectedPath = SQLDBGeneric.ServerDatabasePath;
                else
                    folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var oldDbPath = SQLDBGeneric.GetDatabasePath();
                    SQLDBGeneric.ServerDatabasePath = folderBrowserDialog.SelectedPath;
                    var newDbPath = SQLDBGeneric.GetDatabasePath();
                    // find out if db-folder exists at selected location
                    if (System.IO.Directory.Exists(newDbPath))
                    {
                        var message = Resources.DirectoryExists + "\n" + Resources.OverrideFiles;

                        // When the user keeps the existing folder, the new server path is already
                        // set, so the restart opens the database found there.
                        if (SetMessageBoxDirExits(message)) return;


                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(newDbPath);
                    }
                    var isCopy = DirectoryHelper.Copy(oldDbPath, newDbPath);
                    Restart();

                }
            }

        }, () => String.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute()));



        public RelayCommand BackupCommand => _backupCommand ?? (_backupCommand = new RelayCommand(() =>
        {
            // The dialog starts from the configured backup folder, and the backup is written to
            // whichever folder the user confirms.
            using (var folderBrowserDialog = FileHelper.OpenFolderBrowserDialog(Settings.BackupPath))
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    BackupHelper.CreateBackup( folderBrowserDialog.SelectedPath);
                }
            }
        }, DatabaseInteractionCanExecute));

        public RelayCommand RestoreArchiveCommand => _restoreArchiveCommand ?? ( _restoreArchiveCommand = new RelayCommand(() =>
        {
            // Answering No ends the command. Otherwise a message under the "selectArchive" token
            // asks another receiver to let the user choose an archive.
            if (System.Windows.MessageBox.Show(Resources.WarningRestoreArchive, "Achtung", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
                return;

            MessengerInstance.Send<string>("dummydata", "selectArchive");

           
        }, DatabaseInteractionCanExecute));

        /// <summary>
        /// Offers ZIP files, starting in the backup folder when one is configured. The application
        /// restarts only when RestoreBackup reports success.
        /// </summary>
        public RelayCommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new RelayCommand(() =>
        {
            using (var openDialog = new System.Windows.Forms.OpenFileDialog())
            {
                if (!String.IsNullOrEmpty(Settings.BackupPath))
                    openDialog.InitialDirectory = Settings.BackupPath;

                openDialog.Filter = Resources.ZIPFilter;
                openDialog.RestoreDirectory = true;

                if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (BackupHelper.RestoreBackup(openDialog.FileName))
                        Restart();
                }
            }
        }, DatabaseInteractionCanExecute));

        /// <summary>
        /// A new command is created on every read. It only stores the chosen folder as the backup
        /// path and does not check database state.
        /// </summary>
        public RelayCommand SearchCommand =>
            new RelayCommand(() =>
            {
                var folderBrowserDialog = FileHelper.OpenFolderBrowserDialog(Settings.BackupPath);
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.BackupPath = folderBrowserDialog.SelectedPath;
                }
            });

        private RelayCommand _changeDatabaseCommand;
        private RelayCommand _backupCommand;
        private RelayCommand _restoreArchiveCommand;
        private RelayCommand _restoreCommand;

        /// <summary>
        /// The reverse of ChangeDatabaseCommand. Clearing ServerDatabasePath makes GetDatabasePath
        /// return the local location, the server copy is copied there, and the application
        /// restarts. The can-execute condition allows this only while a server path is set.
        /// </summary>
        public RelayCommand ResetDatabaseCommand => _resetDatabaseCommand ?? (_resetDatabaseCommand = new RelayCommand(() =>
        {
            if (!String.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath))
            {
                var oldDbPath = SQLDBGeneric.GetDatabasePath();
                SQLDBGeneric.ServerDatabasePath = String.Empty;
                var newDbPath = SQLDBGeneric.GetDatabasePath();
                // find out if db-folder exists at selected location
                if (System.IO.Directory.Exists(newDbPath))
                {
                    var message = Resources.DirectoryExists + "\n" + Resources.OverrideFiles;

                    if (SetMessageBoxDirExits(message)) return;
                }
                else
                {
                    System.IO.Directory.CreateDirectory(newDbPath);
                }
                var isCopy = DirectoryHelper.Copy(oldDbPath, newDbPath);
                Restart();

            }
        }, () => !String.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute()));


        #endregion Datenbank

        public RelayCommand RemoteSupportCommand => new RelayCommand(() =>
        {
            try
            {
                // Starts the Windows Quick Assist tool, and shows the exception message if it
                // cannot be started.
                Process.Start(@"quickassist.exe");
            }
            catch (Exception e)
            {
                MessageBox.Show("Error Remote support:" + e.Message + "\n\nRemote Support needs Windows 10 Version 1709");
            }


        });

        /// <summary>
        /// Opens the chosen .docx template in its associated application, then shows the
        /// placeholder selection window as a modal dialog.
        /// </summary>
        public RelayCommand OpenPlaceholderSelectionCommand => new RelayCommand(() =>
        {
            using (var ofd = new System.Windows.Forms.OpenFileDialog())
            {
                ofd.Filter = "PDF Vorlagen (*.docx)|*.docx";
                ofd.InitialDirectory = PDFHelpers.PathDocxTemplates;
                ofd.ValidateNames = false;
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Process.Start(ofd.FileName);
                    var markerWindow = new PlaceholderSelectionView();
                    markerWindow.ShowDialog();
                }
            }
        });

        /// <summary>
        /// Archiving is offered only for the local database, because its can-execute condition
        /// requires an empty server path.
        /// </summary>
        public RelayCommand ArchiveDatabaseCommand => _archiveDatabaseCommand ?? (_archiveDatabaseCommand = new RelayCommand(CreateArchive, () => String.IsNullOrEmpty(SQLDBGeneric.ServerDatabasePath) && DatabaseInteractionCanExecute()));

        private RelayCommand _resetDatabaseCommand;
        private RelayCommand _archiveDatabaseCommand;

        /// <summary>
        /// Switches averaging on or off. If AvgPointsAvailable is true, averaging is turned off:
        /// one point, no selection, cursor reset. Otherwise the cursor advances once now and once
        /// more in the queued SelectNextAvgSelector. From the reset position the other branch
        /// leaves, this lands first on None and then on the 1-minute selector.
        /// </summary>
        public RelayCommand ChangeAverageCommand => new RelayCommand(() =>
        {
            if (DeviceSettings.AvgPointsAvailable)
            {
                DeviceSettings.AvgPoints = 1;
                SelectedAvgSelector = null;
                AvgSelectorEnum.Reset();
            }
            else
            {
                AvgSelectorEnum.MoveNext();
                SelectNextAvgSelector();
            }   
        });

        public RelayCommand ShowLicenseInfoCommand => new RelayCommand(() =>
        {
            // Asks the receiver registered for LicenseWindowToken to show the license information.
            MessengerInstance.Send("LicenseInfo", ViewModelLocator.LicenseWindowToken);
        });


        /// <summary>
        /// Each reset command below restores one default value: a 1 s log interval, a 5-minute
        /// default time axis, a 1-day maximum protocol length, and a timed measurement of zero.
        /// </summary>
        public RelayCommand ResetTimeControlCommand => new RelayCommand(() =>
        {
            Settings.LogInterval = TimeSpan.FromSeconds(1);
        });
        
        public RelayCommand ResetTimeControlMMHHCommand => new RelayCommand(() =>
        {
            Settings.DefaultTimeAxisLength = TimeSpan.FromMinutes(5);
        });

        public RelayCommand ResetTimeContolMaxCommand => new RelayCommand(() =>
        {
           Settings.MaxProtocolLenghth = TimeSpan.FromDays(1);
        });

        public RelayCommand ResetTimedMeasureControlCommand => new RelayCommand(() =>
        {
            Settings.TimedMeasurement = TimeSpan.FromSeconds(0);
        });

        /// <summary>
        /// Stores the selected culture through App.SetCultureInfo. The message tells the user the
        /// change applies only after a restart.
        /// </summary>
        public RelayCommand SetAsDefaultCommand => new RelayCommand(() =>
        {
            App.SetCultureInfo(_selectedLanguage);
            System.Windows.Forms.MessageBox.Show(Resources.PleaseRestartSoThatYourLanguageChangescanTakeAffect);
        });

        public RelayCommand ResetLanguageCommand => new RelayCommand(() =>
        {
            // Passing null clears the stored culture choice. A restart is still needed for the
            // change to show.
            App.SetCultureInfo(null);
            System.Windows.Forms.MessageBox.Show(Resources.PleaseRestartSoThatYourLanguageChangescanTakeAffect);
        });

        /// <summary>
        /// The command parameter selects which draft field to reset: 0 sets Draft to Imp and 1 sets
        /// Draft1 to Imp1. Any other value changes nothing.
        /// </summary>
        public RelayCommand<int> ResetDraftCommand => new RelayCommand<int>(draft =>
        {
            switch (draft)
            {
                case 0:
                    DeviceSettings.Draft = EUnitConvertDraft.Imp;
                    break;
                case 1:
                    DeviceSettings.Draft1 = EUnitConvertDraft.Imp1;
                    break;
            }

        });

        #endregion commands

    }
}
