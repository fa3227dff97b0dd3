/*
 * Loads stored measurements from the repository into an observable collection and shows them
 * through a grouped, sorted ListCollectionView, with commands to group, expand, select, delete,
 * export and import them. Messenger messages start loads. LoadMeasurementsFromDataBase cancels and
 * waits for any earlier load, chooses a loader from the not-assigned flag, the site or the
 * customer, and starts a task whose MeasurementWrapper callbacks call InitMeasurements once and
 * then UpdateMeasurements for each item, both on the UI thread. Deletions run on a background task
 * that replaces _measurements, then a continuation on the captured synchronization context
 * rebuilds the view and clears Deleting. Loading, deleting and Dispose all share _tokenSource.
 */
using ClientModels;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Command.DadexCommands;
using SELROVIA.Modbus;
using SELROVIA.Tools;
using VelvaNix.Converter;
using VelvaNix.DataBase.RepositoryAccess;
using VelvaNix.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Besides the selected customer and site from its base class, it holds the loaded
    /// measurements, the current selection, busy and delete state, and header texts that are
    /// rebuilt whenever the item count or selection changes.
    /// </summary>
    public class MeasurementListViewModel : SelectedCustomerAndSiteViewModel, IDisposable
    {
        /// <summary>
        /// LoadNothing is the default value and makes LoadMeasurementsFromDataBase return at once.
        /// Only the LoadMeasurements and LoadNotAssignedMeasurements messages switch to DoLoading.
        /// Until one of them arrives, reload and database-update messages do nothing.
        /// </summary>
        private enum ShowMeasurementStatus
        {
            LoadNothing,
            DoLoading
        }        

        /// <summary>
        /// Holds the state the next ToggleExpandCommand will apply, not the current one. Starting
        /// at false, the first toggle collapses every item and then sets this to true.
        /// </summary>
        bool _expandAll = false;
        private DataExchangeDeviceListViewModel.ProtocolType _protocol;
        bool _isBusy = false;
        /// <summary>
        /// The outer task of the current load. It is created unstarted and started at the end of
        /// LoadMeasurementsFromDataBase. For the not-assigned, site and all-measurements branches
        /// its action only launches the inner loader and its continuation. For the customer branch
        /// the whole load runs inside it.
        /// </summary>
        Task _customTask = null;
        /// <summary>
        /// Replaced on every load and every delete command, so cancelling it affects whichever
        /// operation created it last. Dispose cancels and disposes it.
        /// </summary>
        CancellationTokenSource _tokenSource = null;

        #region properties
        ShowMeasurementStatus MeasurementStatus { get; set; }
        public bool ExpandAll
        {
            get => _expandAll;
            set => Set(ref _expandAll, value);
        }

        public DataExchangeDeviceListViewModel.ProtocolType Protocol
        {
            get => _protocol;
            set => Set(ref _protocol, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        private string _header;

        public string Header { get => _header; set => Set(ref _header, value); }

        /// <summary>
        /// Picks one of three headers. With no site it copies the button title. With a saved site
        /// it shows the count, e.g. five loaded items give "Protocols (5) ForSite:". With an
        /// unsaved site it shows the create-site text. A null collection counts as 0.
        /// </summary>
        void MakeHeader()
        {
            if (SelectedSite == null)
            {
                Header = BtnTitle = GetBtnTitle();
            }
            else if (SelectedSite.IsSavedInDB)
            {
                Header = $"{Properties.Resources.Protocols} ({_measurements?.Count ?? 0}) {Properties.Resources.ForSite}:";
            }
            else
            {
                Header = Properties.Resources.CreateNewSite;
            }
        }


        private string _btnTitle;

        public string BtnTitle { get => _btnTitle; set => Set(ref _btnTitle, value); }

        /// <summary>
        /// The checks run in order: the not-assigned flag wins over the customer, and a null
        /// customer means all measurements. The count in brackets comes from the current
        /// collection, or 0 while it is null.
        /// </summary>
        string GetBtnTitle()
        {
            if (DoLoadNotAssigned)
            {
                return $"{Properties.Resources.NotAssignedProtocols} ({_measurements?.Count ?? 0})";
            }
            else if (SelectedCustomer == null)
            {
                return $"{Properties.Resources.AllProtocols} ({_measurements?.Count ?? 0})";
            }
            else
            {
                return $"{Properties.Resources.ProtocolsForCustomer} {SelectedCustomer.FirstName} {SelectedCustomer.LastName} ({_measurements?.Count ?? 0})";
            }
        }


        /// <summary>
        /// Runs after the base class handles the new site, so MakeHeader sees the updated
        /// SelectedSite.
        /// </summary>
        protected override void SelectedSiteDidChange()
        {
            base.SelectedSiteDidChange();
            MakeHeader();
        }

        protected override void SelectedCustomerDidChange()
        {
            base.SelectedCustomerDidChange();
            // A customer that is not yet saved leaves Header and BtnTitle as they were. Only a
            // saved customer or no customer recomputes them.
            if ((SelectedCustomer != null && SelectedCustomer.IsSavedInDB) || SelectedCustomer == null)
            {
                MakeHeader();
                BtnTitle = GetBtnTitle();
            }
        }

    

        /// <summary>
        /// This collection is replaced as a whole rather than cleared: by InitMeasurements, by both
        /// delete methods, set to null when a load is cancelled, and on dispose. A view wraps one
        /// specific collection, so MeasurementsView must be rebuilt after each replacement.
        /// </summary>
        ObservableCollection<IMeasurementDateContainer> _measurements;
        private ListCollectionView _measurementsView;

        private bool DoLoadNotAssigned { get; set; } = false;


        /// <summary>
        /// Captures the first group and sort description of the old view before swapping it.
        /// CheckGrouping then applies them to the new view, so a grouping chosen by the user (e.g.
        /// by FuelName) survives a reload or delete. With no old view both are null, and the new
        /// view gets the default grouping.
        /// </summary>
        public ListCollectionView MeasurementsView
        {
            get => _measurementsView;
            set
            {
                var groupDescription = _measurementsView?.GroupDescriptions.FirstOrDefault();
                // SortDescription is a struct, so the Count check keeps an empty collection from
                // yielding a default description instead of null.
                var sortDescription = _measurementsView?.SortDescriptions.Count > 0 ? _measurementsView?.SortDescriptions.FirstOrDefault() : null;

                if (Set(ref _measurementsView, value))
                {
                    CheckGrouping(groupDescription, sortDescription);
                }
            }
        }

        /// <summary>
        /// Only read by DeleteMeasurement to choose the position selected after a single delete.
        /// </summary>
        public int SelectedIndex { get; set; }

        private IMeasurementDateContainer _selectedMeasurement;

        /// <summary>
        /// When the value actually changes, the concrete item type decides what happens. A Dadex
        /// container sets Protocol to eDadex and is sent on MessageToken. A SavedModbusDevice sets
        /// eModbus and is sent both on MessageToken and untokened. Any other type only refreshes
        /// the delete commands.
        /// </summary>
        public IMeasurementDateContainer SelectedMeasurement
        {
            get
            {
                return _selectedMeasurement;
            }
            set
            {
                if (Set(ref _selectedMeasurement, value))
                {
                    if (_selectedMeasurement is DadexModels.Model.MeasurementDateContainer dadexContainer)
                    {
                        Protocol = DataExchangeDeviceListViewModel.ProtocolType.eDadex;
                        MessengerInstance.Send(dadexContainer, MessageToken);
                    }
                    else if (_selectedMeasurement is SavedModbusDevice modbusDevice)
                    {
                        Protocol = DataExchangeDeviceListViewModel.ProtocolType.eModbus;
                        MessengerInstance.Send(modbusDevice, MessageToken);
                        MessengerInstance.Send(modbusDevice);
                    }


                    // DeleteSelectedCommand can run only while a selection exists, so its
                    // CanExecute must be re-evaluated after every change.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                     {
                         DeleteSelectedCommand.RaiseCanExecuteChanged();
                         DeleteAllSelectedCommand.RaiseCanExecuteChanged();
                     });
                }
            }
        }

        #region command

        private RelayCommand<object> _groupGridCommand;


        public RelayCommand<object> GroupGridCommand
        {
            get { return _groupGridCommand ?? (_groupGridCommand = new RelayCommand<object>(GroupGridCommandExecute)); }
        }

        /// <summary>
        /// The parameter is compared with localized resource strings, so the view must pass exactly
        /// those labels. Null or an unknown label does nothing, and a non-string parameter throws
        /// on the cast.
        /// </summary>
        private void GroupGridCommandExecute(object param)
        {
            string par = (string)param;

            if (par == null) return;

            if (par == Properties.Resources.Date)
            {
                // Date grouping uses DateTimeConverter, the same converter as the default grouping
                // in CheckGrouping.
                SortGroupByPropertyName("MeasurementDate.Date", new DateTimeConverter());
            }
            else if (par == Properties.Resources.Info)
            {
                SortGroupByPropertyName("Info");
            }
            else if (par == Properties.Resources.Fuel)
            {
                SortGroupByPropertyName("FuelName");
            }
        }

        /// <summary>
        /// Returns a new command on each get. Raising PropertyChanged for MeasurementsView makes
        /// the bindings re-read the view after the items change.
        /// </summary>
        public RelayCommand ToggleExpandCommand
        {
            get => new RelayCommand(() =>
            {

                if (_measurements == null) return;

                foreach (var item in _measurements)
                {
                    item.IsExpanded = ExpandAll;
                }

                ExpandAll = !ExpandAll;

                RaisePropertyChanged(nameof(MeasurementsView));

            });
        }

        public RelayCommand SelectAllCommand
        {
            // Both selection commands go through ToggelSelection, which ignores a null collection.
            get => new RelayCommand(() => ToggelSelection(true));
        }

        public RelayCommand DeselectAllCommand
        {
            get => new RelayCommand(() => ToggelSelection(false));
        }


        private RelayCommand _deleteAllSelectedCommand;

        public RelayCommand DeleteAllSelectedCommand
        {
            get
            {

                // CanExecute only checks that some measurements exist, not that any are selected.
                // An empty selection returns quietly before the confirmation dialog appears.
                return _deleteAllSelectedCommand ?? (_deleteAllSelectedCommand = new RelayCommand(() =>
                 {
                     var measurements = _measurements.Where(m => m.IsSelected).ToList();
                     if (measurements.Count == 0) return;
                     if (System.Windows.Forms.MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                         return;

                     _tokenSource = new CancellationTokenSource();
                     CancellationToken ct = _tokenSource.Token;

                     // The continuation runs on the synchronization context captured at the click.
                     // It runs whether the delete completed, faulted or was cancelled, and the
                     // finally resets Deleting even if rebuilding the view throws.
                     DeleteMeasurements(measurements, ct)
                                       .ContinueWith(
                                          (t) =>
                                          {
                                              try
                                              {
                                                  // Without an index, the view moves to position 0
                                                  // after a bulk delete.
                                                  UpdateMeasurementsView();
                                              }
                                              finally
                                              {
                                                  Deleting = false;
                                              }
                                          }
                                       , TaskScheduler.FromCurrentSynchronizationContext());

                 }, () => _measurements?.Count > 0));
            }
        }

        private RelayCommand _deleteSelectedCommand;

        public RelayCommand DeleteSelectedCommand
        {
            get
            {
                // CanExecute requires a SelectedMeasurement. SelectedMeasurement's setter and
                // UpdateMeasurements re-raise it.
                return _deleteSelectedCommand ?? (_deleteSelectedCommand = new RelayCommand(() =>
                 {
                     if (System.Windows.Forms.MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                         return;

                     _tokenSource = new CancellationTokenSource();
                     CancellationToken ct = _tokenSource.Token;


                     DeleteMeasurement(ct)
                                       .ContinueWith(
                                          (t) =>
                                          {
                                              try
                                              {
                                                  // Reading Result rethrows an AggregateException if
                                                  // the delete faulted or was cancelled. Then only the
                                                  // finally block runs and the view is not rebuilt.
                                                  int index = t.Result;
                                                  UpdateMeasurementsView(index);
                                              }
                                              finally
                                              {
                                                  Deleting = false;
                                              }
                                          }
                                       , TaskScheduler.FromCurrentSynchronizationContext()).ConfigureAwait(true); ;


                 }, () => SelectedMeasurement != null));
            }
        }

        public RelayCommand ExportCommand
        {
            get => new RelayCommand(() =>
            {
                // Without a selection the command does nothing. Otherwise the selected item's blob
                // ID and the chosen file are passed to the repository, and its boolean result
                // picks the success or error message.
                if (SelectedMeasurement == null) return;

                using (System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog())
                {
                    save.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    save.Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia";
                    save.RestoreDirectory = true;

                    if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (Repo.ExportMeasurement(SelectedMeasurement.MeasurementDate.BlobModel.ID, save.FileName, true))
                            System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ExportSuccess);
                        else
                            System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ExportError);
                    }
                }
            });
        }

        private RelayCommand _exportSelectedCommand;

        public RelayCommand ExportSelectedCommand
        {
            get
            {
                return _exportSelectedCommand ?? (_exportSelectedCommand = new RelayCommand(
                    () =>
                    {


                        // This query is deferred. It is evaluated once by Any and again when
                        // ExportMeasurements enumerates it, reading the selection each time.
                        var m = _measurements.Where(t => t.IsSelected)
                                        .Select(t => t.MeasurementDate.BlobModel.ID);

                        if (m.Any())
                        {
                            using (System.Windows.Forms.SaveFileDialog save = new System.Windows.Forms.SaveFileDialog())
                            {
                                save.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                save.Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia";
                                save.RestoreDirectory = true;

                                if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    if (Repo.ExportMeasurements(m, save.FileName))
                                        System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ExportSuccess);
                                    else
                                        System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ExportError);
                                }
                            }

                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.NoSelectedMeasurements);
                        }


                    }
                    ));
            }
        }

        public RelayCommand ImportCommand
        {
            get => new RelayCommand(() =>
            {
                // Imports one chosen backup file through the repository and reports the boolean
                // result in a message box.
                using (System.Windows.Forms.OpenFileDialog save = new System.Windows.Forms.OpenFileDialog())
                {
                    save.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    save.Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia";
                    save.RestoreDirectory = true;

                    if (save.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (Repo.ImportMeasurement(save.FileName))
                            System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ImportSuccess);
                        else
                            System.Windows.Forms.MessageBox.Show(VelvaNix.Properties.Resources.ImportError);
                    }
                }
            });
        }
        #endregion command

        #endregion properties

        public MeasurementListViewModel(string messageToken) : base(messageToken)
        {
            // Only blobs whose TypeId is one of these four values trigger a reload. Other database
            // updates are ignored.
            MessengerInstance.Register<DBBlobModel>(this, "DataBaseUpdate", (blob) =>
            {
                if (blob.TypeId == 1 || blob.TypeId == 11 || blob.TypeId == 200 ||
                    blob.TypeId == 203)
                {
                    LoadMeasurementsFromDataBase();
                }
            });

            // A plain reload keeps the current mode and flag. It only has an effect once
            // MeasurementStatus is DoLoading.
            MessengerInstance.Register<object>(this, ViewModelLocator.ReloadMeasurements, (obj) => LoadMeasurementsFromDataBase());
            MessengerInstance.Register<object>(this, ViewModelLocator.LoadMeasurements, (obj) =>
            {
                MeasurementStatus = ShowMeasurementStatus.DoLoading;
                DoLoadNotAssigned = false;
                LoadMeasurementsFromDataBase();
            });
            // Same as LoadMeasurements, except DoLoadNotAssigned makes the next load ignore site
            // and customer.
            MessengerInstance.Register<object>(this, ViewModelLocator.LoadNotAssignedMeasurements, (obj) =>
            {
                MeasurementStatus = ShowMeasurementStatus.DoLoading;
                DoLoadNotAssigned = true;
                LoadMeasurementsFromDataBase();
            });

            // Any SiteModel sent on this view model's own token clears the selection. The site
            // itself is not used.
            MessengerInstance.Register<SiteModel>(this, MessageToken, (ignore) =>
            {
                if (SelectedMeasurement != null)
                    SelectedMeasurement = null;
            });

            MessengerInstance.Register<CustomerModel>(this, "CustomerChanged", (selectedCustomer) =>
            {
                // The site is cleared before the customer is set, so no site is still selected
                // when the new customer arrives.
                SelectedSite = null;
                SelectedCustomer = selectedCustomer;
            });

            MessengerInstance.Register<SiteModel>(this, "SiteChanged", (selectedSite) =>
            {
                SelectedSite = selectedSite;
            });
        }

        #region methods

        private bool _deleting;

        /// <summary>
        /// Mirrors its value into IsBusy. When deleting ends, DeleteStatus is emptied so no stale
        /// progress text remains.
        /// </summary>
        public bool Deleting
        {
            get { return _deleting; }
            set
            {
                if (Set(ref _deleting, value))
                {
                    IsBusy = _deleting;

                    if (!_deleting)
                        DeleteStatus = String.Empty;
                }
            }
        }

        private string _deleteStatus;
        public string DeleteStatus
        {
            get { return _deleteStatus; }
            set { Set(ref _deleteStatus, value); }
        }

        private bool _disposedValue = false; // Dient zur Erkennung redundanter Aufrufe.

        /// <summary>
        /// Cancels the running operation's token before touching the task. The task is disposed
        /// only if it has completed, because Task.Dispose throws for a task that is not in a final
        /// state. The finalizer path skips managed cleanup and only drops the collection.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_customTask != null)
                    {
                        _tokenSource?.Cancel();
                        if (_customTask.IsCompleted)
                            _customTask.Dispose();
                        _customTask = null;
                    }

                    if (_tokenSource != null)
                    {
                        _tokenSource.Dispose();
                        _tokenSource = null;
                    }
                }

                _measurements = null;
                _disposedValue = true;
            }
        }

        ~MeasurementListViewModel()
        {
            Dispose(false);
        }

        // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
            Dispose(true);

            // The finalizer only repeats what Dispose(true) already did, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks for cancellation before creating the wrapper. Task.Run gets no token, so the
        /// wrapper itself must observe ct to stop a load in progress.
        /// </summary>
        Task DoLoadMeasurementsNotAssigned(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }

                MeasurementWrapper helper = new MeasurementWrapper();
                helper.LoadMeasurementsNotAssigned(() => InitMeasurements(),
                    (m) => UpdateMeasurements(m),
                    ct);
            });
        }

        /// <summary>
        /// SelectedSite is read when the background task runs, not when
        /// LoadMeasurementsFromDataBase chose this branch.
        /// </summary>
        Task DoLoadMeasurementsForSelectedSite(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }

                MeasurementWrapper helper = new MeasurementWrapper();
                helper.LoadMeasurementsForSite(() => InitMeasurements(),
                    (m) => UpdateMeasurements(m),
                    SelectedSite,
                    ct);


            });
        }


        /// <summary>
        /// Runs synchronously on the outer task's thread, unlike the other loaders.
        /// SelectedCustomer.ID is read at that moment.
        /// </summary>
        private void DoLoadMeasurementsForSelectedCustomer(CancellationToken ct)
        {
            MeasurementWrapper helper = new MeasurementWrapper();
            helper.LoadMeasurementsForSelectedCustomer(() => InitMeasurements(),
                   (m) => UpdateMeasurements(m),
                    SelectedCustomer.ID,
                    ct);
        }

        /// <summary>
        /// Returns the wrapper's own task, so the continuation in LoadMeasurementsFromDataBase runs
        /// when the wrapper reports it done.
        /// </summary>
        Task DoLoadMeasurements(CancellationToken ct)
        {
            MeasurementWrapper helper = new MeasurementWrapper();
            return helper.LoadMeasurements(() => InitMeasurements(),
                (m) => UpdateMeasurements(m),
                 ct);
        }


        /// <summary>
        /// Order matters. A previous load is cancelled and waited for, then a new token and an
        /// unstarted task are created, and only then is IsBusy set and the task started. If the old
        /// task is not yet in a final state, the method logs and returns without starting a new
        /// load.
        /// </summary>
        void LoadMeasurementsFromDataBase()
        {
            if (MeasurementStatus == ShowMeasurementStatus.LoadNothing)
                return;

            if (_customTask != null)
            {
                //wenn der Status ungleich running oder WaitingToRun ist dann müssen wir den Task aus dem vorherigen Aufruf auch nicht erst beenden
                //weil er schon beendet ist
                IsBusy = false;

                // Nulling the collection makes any UpdateMeasurements callbacks still queued by
                // the cancelled load drop their items.
                _measurements = null;

                _tokenSource.Cancel();
                try
                {
                    // Cancellation or failure of the old task shows up as an AggregateException
                    // here and is swallowed on purpose, since the task is about to be replaced.
                    _customTask.Wait();
                }
                catch (AggregateException)
                {
                }


                Task.Delay(50).Wait();


                // The task is disposed and cleared only in a final state: completed, cancelled or
                // faulted.
                if ((_customTask.IsCompleted ||
                    _customTask.Status == TaskStatus.RanToCompletion ||
                    _customTask.Status == TaskStatus.Canceled ||
                    _customTask.Status == TaskStatus.Faulted) &&
                    _customTask.Status != TaskStatus.Running &&
                    _customTask.Status != TaskStatus.WaitingToRun &&
                     _customTask.Status != TaskStatus.WaitingForActivation)
                {
                    _customTask.Dispose();
                    _customTask = null;
                }
                else
                {
                    Debug.WriteLine($"Task {_customTask.Id} lebt noch!!!");
                    return;
                }
            }


            _tokenSource = new CancellationTokenSource();
            CancellationToken ct = _tokenSource.Token;

            // The not-assigned flag takes precedence, then a selected site, then a selected
            // customer. With none of them, all measurements are loaded.
            if (DoLoadNotAssigned)
            {
                _customTask = new Task(() => DoLoadMeasurementsNotAssigned(ct).ContinueWith(t => EndLoading(ct)), ct);
            }
            else
            {
                if (SelectedSite != null)
                {
                    _customTask = new Task(() => DoLoadMeasurementsForSelectedSite(ct).ContinueWith(t => EndLoading(ct)), ct);
                }
                else if (SelectedCustomer != null)
                {
                    // The customer loader is synchronous, so try/finally guarantees EndLoading
                    // even if it throws.
                    _customTask = new Task(() => { try { DoLoadMeasurementsForSelectedCustomer(ct); } finally { EndLoading(ct); } }, ct);
                }
                else
                {
                    _customTask = new Task(() => DoLoadMeasurements(ct).ContinueWith(t => EndLoading(ct)), ct);
                }
            }


            // Re-notifies the selection properties so bound controls refresh before the new items
            // arrive.
            RaisePropertyChanged(() => SelectedSite);
            RaisePropertyChanged(() => SelectedCustomer);
            RaisePropertyChanged(() => SelectedMeasurement);

            IsBusy = true;
            _customTask.Start();
        }

        /// <summary>
        /// A cancelled load must not clear IsBusy, because the load that replaced it has already
        /// set IsBusy to true and is still running.
        /// </summary>
        private void EndLoading(CancellationToken ct)
        {
            if (!ct.IsCancellationRequested)
                IsBusy = false;
        }

        void InitMeasurements()
        {
            //initialisieren wir jetzt in einem anderen Thread! 
            //keine Ahnung warum die OC auf einmal auch im UI Thread funktioniert 
            //aber in einem anderen nicht!?!?!?
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                _measurements = new ObservableCollection<IMeasurementDateContainer>();
                MeasurementsView = new ListCollectionView(_measurements);
            });
        }

        /// <summary>
        /// Must run on the UI thread after a delete has replaced _measurements. It wraps the new
        /// collection, refreshes the header, and either moves to index or, when nothing is left,
        /// sends a null SavedModbusDevice on MessageToken.
        /// </summary>
        void UpdateMeasurementsView(int index = 0)
        {
            //wir müssen die View noch einmal assinen
            MeasurementsView = new ListCollectionView(_measurements);
            MakeHeader();

            if (_measurements.Count == 0)
            {
                //jetzt haben wir keine Messungen mehr
                //wir müssen die alte MessagingToken schließen.
                MessengerInstance.Send<SavedModbusDevice>(null, MessageToken);
            }
            else
            {
                MeasurementsView.MoveCurrentToPosition(index);
            }
        }

        void UpdateMeasurements(IMeasurementDateContainer measurement)
        {
            // Each item is added on the UI thread, and the command states and header count are
            // refreshed per item, so the count grows while loading.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {

                // Drops null items and items that arrive while no collection exists, e.g. after a
                // load was cancelled.
                if (measurement == null || _measurements == null) return;


                _measurements.Add(measurement);
                DeleteSelectedCommand.RaiseCanExecuteChanged();
                DeleteAllSelectedCommand.RaiseCanExecuteChanged();

                MakeHeader();

            });
        }

        /// <summary>
        /// If the view is already grouped by this property, the sort direction flips: any ascending
        /// description becomes descending, otherwise ascending. Clicking Fuel three times gives
        /// FuelName ascending, then descending, then ascending. A different property replaces the
        /// grouping and sorts it ascending. The lookup assumes every group description is a
        /// PropertyGroupDescription.
        /// </summary>
        void SortGroupByPropertyName(string propertyName, IValueConverter converter = null)
        {
            GroupDescription groupDescription = _measurementsView?.GroupDescriptions.FirstOrDefault(g => ((PropertyGroupDescription)g).PropertyName == propertyName);

            if (groupDescription != null)
            {
                if (_measurementsView.SortDescriptions.Where(s => s.Direction.Equals(ListSortDirection.Ascending)).ToList().Count > 0)
                {
                    _measurementsView.SortDescriptions.Clear();
                    _measurementsView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Descending));
                }
                else
                {
                    _measurementsView.SortDescriptions.Clear();
                    _measurementsView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Ascending));
                }
            }
            else
            {
                _measurementsView.GroupDescriptions.Clear();
                _measurementsView.SortDescriptions.Clear();
                _measurementsView.GroupDescriptions.Add(new PropertyGroupDescription(propertyName, converter));
                _measurementsView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Leaves exactly one group and one sort description. Missing old values default to
        /// grouping by MeasurementDate.Date through DateTimeConverter and sorting it descending,
        /// newest first.
        /// </summary>
        void CheckGrouping(GroupDescription old_groupDescription, SortDescription? old_sortDescription)
        {
            var groupDescription = old_groupDescription ?? new PropertyGroupDescription("MeasurementDate.Date", new DateTimeConverter());
            var sortDescription = old_sortDescription ?? new SortDescription("MeasurementDate.Date", ListSortDirection.Descending);

            _measurementsView.GroupDescriptions.Clear();
            _measurementsView.SortDescriptions.Clear();
            _measurementsView.GroupDescriptions.Add(groupDescription);
            _measurementsView.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Sets IsSelected on every loaded item. The MeasurementsView notification then makes the
        /// bindings re-read the view.
        /// </summary>
        void ToggelSelection(bool selected)
        {
            if (_measurements == null) return;

            foreach (var item in _measurements)
            {
                item.IsSelected = selected;
            }

            RaisePropertyChanged(nameof(MeasurementsView));
        }

        /// <summary>
        /// Works on a copy and assigns a new collection at the end. The bound collection is never
        /// changed here, and the continuation rebuilds the view on the UI thread. Deletion runs in
        /// this order: site reference, images, then the repository entry.
        /// </summary>
        Task<int> DeleteMeasurement(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                    ct.ThrowIfCancellationRequested();

                List<IMeasurementDateContainer> tmp = new List<IMeasurementDateContainer>(_measurements);

                Deleting = true;
                DeleteStatus = Properties.Resources.Delete + $" (1/1)";

                // Selects the item before the deleted one, clamped at 0. SelectedIndex 3 gives 2,
                // while 1 and 0 both give 0.
                int index = (SelectedIndex - 1 > 0) ? SelectedIndex - 1 : 0;

                SelectedMeasurement.MeasurementDate.DeleteSiteReference();
                ImageHelper.DeleteImages(new AllMeasurementImages(SelectedMeasurement.MeasurementDate));
                SelectedMeasurement.MeasurementDate.DeleteFromRepo(force: true);

                tmp.Remove(SelectedMeasurement);

                DeleteStatus = Properties.Resources.Delete + $" (1/1)";


                _measurements = new ObservableCollection<IMeasurementDateContainer>(tmp);

                return index;
            }, ct);
        }


        /// <summary>
        /// Deletes each item in the same order as DeleteMeasurement, removing it from a working
        /// copy. On cancellation the copy is stored before throwing, so items already deleted also
        /// vanish from the list.
        /// </summary>
        Task DeleteMeasurements(List<IMeasurementDateContainer> measurements, CancellationToken ct)
        {
            return Task.Run(() =>
            {

                if (ct.IsCancellationRequested)
                    ct.ThrowIfCancellationRequested();

                List<IMeasurementDateContainer> tmp = new List<IMeasurementDateContainer>(_measurements);

                Deleting = true;
                // The status shows (1/N) before the loop. After each item, the counter shows the
                // number finished and then increments. With three items: (1/3) first, then (1/3),
                // (2/3) and (3/3).
                int i = 1;
                DeleteStatus = $"{Properties.Resources.Delete} ({i}/{measurements.Count})";

                foreach (var measurement in measurements)
                {
                    if (ct.IsCancellationRequested)
                    {
                        _measurements = new ObservableCollection<IMeasurementDateContainer>(tmp);
                        ct.ThrowIfCancellationRequested();
                    }

                    measurement.MeasurementDate.DeleteSiteReference();
                    ImageHelper.DeleteImages(new AllMeasurementImages(measurement.MeasurementDate));
                    measurement.MeasurementDate.DeleteFromRepo(force: true);
                    tmp.Remove(measurement);

                    DeleteStatus = $"{Properties.Resources.Delete} ({i++}/{measurements.Count})";
                }

                _measurements = new ObservableCollection<IMeasurementDateContainer>(tmp);


            }, ct);
        }


        #endregion methods

    }
}
