/*
 * Shows stored measurements as a list and lets the user select, delete, export and import them.
 * Messenger messages start loading and pick the scope: not-assigned measurements, the selected
 * site, the selected customer, or all of them. Each load cancels the previous one and runs in the
 * background. Rows arrive through callbacks that add them on the UI thread. Selecting an entry
 * sends it, typed by protocol, to views that listen on the same message token. Deletes, imports
 * and exports set the Deleting flag while they run, which disables the commands that check it and
 * drives the progress text.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using MqttCommunication.Devices;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Properties;
using VelvaNix.ViewModel.DataExchange;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace VelvaNix.ViewModel.Management
{
    public class MeasurementListViewModel : SelectedCustomerAndSiteViewModel, IDisposable
    {
        /// <summary>
        /// Decides whether load requests are acted on; the field starts at LoadNothing, so reloads
        /// and database updates are ignored until an explicit load message arrives.
        /// </summary>
        private enum ShowMeasurementStatus
        {
            LoadNothing = 0,
            DoLoading = 1
        }

        private bool _disposed = false;
        /// <summary>
        /// Shared lock that guards starting a new load, adding loaded rows and each step of the
        /// bulk delete loop.
        /// </summary>
        private object _locker = new object();
        private ShowMeasurementStatus _measurementStatus;
        /// <summary>
        /// The load currently running, paired with _tokenSource; CancelTask must finish or clear it
        /// before another load may start.
        /// </summary>
        private Task _customTask;
        private CancellationTokenSource _tokenSource;
        private IMeasurementDateContainer _selectedMeasurement;
        private bool _deleting = false;
        private string _deleteStatus;
        private bool _expandAll = false;
        /// <summary>
        /// When true, loads fetch measurements not assigned anywhere, ahead of any site or customer
        /// scope; set by the two load messages.
        /// </summary>
        private bool _doLoadNotAssigned = false;
        private DataExchangeDeviceListViewModel.ProtocolType _protocol;
        private string _header;
        private string _btnTitle;
        private bool _isBusy = false;

        public MeasurementListViewModel(string messageToken) : base(messageToken)
        {
            // Register for updated Data
            MessengerInstance.Register<DBBlobModel>(this, "DataBaseUpdate", (blob) =>
            {
                // Only database updates whose blob type id is one of these four values trigger a
                // reload; other blob changes are ignored.
                if (blob.TypeId == 1 || blob.TypeId == 11 || blob.TypeId == 200 || blob.TypeId == 203)
                    LoadMeasurementsFromDbAsync();
            });

            // Reload keeps the current scope and status, so it does nothing until one of the load
            // messages below has switched loading on.
            MessengerInstance.Register<object>(this, ViewModelLocator.ReloadMeasurements, (obj) => LoadMeasurementsFromDbAsync());
            MessengerInstance.Register<object>(this, ViewModelLocator.LoadMeasurements, (obj) =>
            {
                // Turns loading on and clears the not-assigned flag, so the scope falls back to
                // site, customer or all.
                _measurementStatus = ShowMeasurementStatus.DoLoading;
                _doLoadNotAssigned = false;
                LoadMeasurementsFromDbAsync();
            });
            MessengerInstance.Register<object>(this, ViewModelLocator.LoadNotAssignedMeasurements, (obj) =>
            {
                // Same as the load message above but forces the not-assigned scope, which takes
                // priority over any selected site or customer.
                _measurementStatus = ShowMeasurementStatus.DoLoading;
                _doLoadNotAssigned = true;
                LoadMeasurementsFromDbAsync();
            });

            // Update Site
            MessengerInstance.Register<SiteModel>(this, MessageToken, (ignore) =>
            {
                // A site message on this view's token clears the current selection, which in turn
                // notifies listeners through the SelectedMeasurement setter.
                if (SelectedMeasurement != null)
                    SelectedMeasurement = null;
            });
            MessengerInstance.Register<CustomerModel>(this, "CustomerChanged", (selectedCustomer) =>
            {
                // The site is cleared before the new customer is set, so the customer-change
                // handler sees no stale site when it builds the header.
                SelectedSite = null;
                SelectedCustomer = selectedCustomer;
            });
            MessengerInstance.Register<SiteModel>(this, "SiteChanged", (selectedSite) => SelectedSite = selectedSite);
        }

        /// <summary>
        /// The finalizer path only clears the measurement list; the task and token source are
        /// released only through Dispose().
        /// </summary>
        ~MeasurementListViewModel()
        {
            Dispose(false);
        }

        #region Porperties

        public ObservableCollection<IMeasurementDateContainer> Measurements { get; set; }

        /// <summary>
        /// Selecting an entry sets the protocol and publishes the entry by its concrete type;
        /// entries of any other type change only the command states.
        /// </summary>
        public IMeasurementDateContainer SelectedMeasurement
        {
            get => _selectedMeasurement;
            set
            {
                if (Set(ref _selectedMeasurement, value))
                {
                    switch (_selectedMeasurement)
                    {
                        case MeasurementDateContainer e:
                            Protocol = DataExchangeDeviceListViewModel.ProtocolType.eDadex;
                            // Dadex measurements go only to listeners on this view's token.
                            MessengerInstance.Send<MeasurementDateContainer>(e, MessageToken);
                            break;

                        case BaseSavedModbusDevice ms:
                            Protocol = DataExchangeDeviceListViewModel.ProtocolType.eModbus;
                            MessengerInstance.Send(ms, MessageToken);
                            // Modbus and MQTT devices are sent twice: once on this view's token
                            // and once to untokened listeners.
                            MessengerInstance.Send(ms);
                            break;

                        case SavedMqttDevice md:
                            Protocol = DataExchangeDeviceListViewModel.ProtocolType.eMqtt;
                            MessengerInstance.Send<SavedMqttDevice>(md, MessageToken);
                            MessengerInstance.Send(md);
                            break;
                    }
                    // Command availability depends on the selection, so all five commands re-query
                    // CanExecute, marshalled to the UI thread because the setter may run
                    // elsewhere.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        DeleteSelectedCommand.RaiseCanExecuteChanged();
                        DeleteAllSelectedCommand.RaiseCanExecuteChanged();
                        ImportCommand.RaiseCanExecuteChanged();
                        ExportSelectedCommand.RaiseCanExecuteChanged();
                        ExportCommand.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        /// <summary>
        /// Written by the view's binding; the single-delete path reads it to pick which row to
        /// select afterwards.
        /// </summary>
        public int SelectedIndex { get; set; }

        /// <summary>
        /// Used as the busy flag for delete, import and bulk export alike; commands check it to
        /// stay disabled while one of these runs.
        /// </summary>
        public bool Deleting
        {
            get => _deleting;
            set
            {
                if (Set(ref _deleting, value))
                {
                    // Mirrors the flag into IsBusy and clears the progress text once the operation
                    // ends.
                    IsBusy = _deleting;
                    if (!_deleting)
                        DeleteStatus = string.Empty;
                }
            }
        }

        public string DeleteStatus
        {
            get => _deleteStatus;
            set => Set(ref _deleteStatus, value);
        }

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

        public string Header
        {
            get => _header;
            set => Set(ref _header, value);
        }

        public string BtnTitle
        {
            get => _btnTitle;
            set => Set(ref _btnTitle, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        #endregion Porperties

        #region Private methods

        /// <summary>
        /// Picks the header by site state: no site shows the same text as the button title, a saved
        /// site shows the count, and an unsaved site shows the create text.
        /// </summary>
        private void MakeHeader()
        {
            if (SelectedSite == null)
            {
                Header = BtnTitle = GetBtnTitle();
            }
            else if (SelectedSite.IsSavedInDB)
            {
                // With five loaded measurements the count reads (5); a null list counts as zero.
                Header = $"{Resources.Protocols} ({Measurements?.Count ?? 0}) {Resources.ForSite}:";
            }
            else
            {
                Header = Resources.CreateNewSite;
            }
        }

        private string GetBtnTitle()
        {
            // The not-assigned scope wins over the customer scope, matching the order used to pick
            // a loader.
            if (_doLoadNotAssigned)
                return $"{Resources.NotAssignedProtocols} ({Measurements?.Count ?? 0})";
            else if (SelectedCustomer == null)
                return $"{Resources.AllProtocols} ({Measurements?.Count ?? 0})";

            return $"{Resources.ProtocolsForCustomer} {SelectedCustomer.FirstName} {SelectedCustomer.LastName} ({Measurements?.Count ?? 0})";
        }

        /// <summary>
        /// Callers start this without awaiting it, so any exception ends inside the catch below and
        /// never reaches them.
        /// </summary>
        private async Task LoadMeasurementsFromDbAsync()
        {
            if (_measurementStatus == ShowMeasurementStatus.LoadNothing)
                return;

            // If the previous load is still running after the cancel attempt, this request is
            // dropped and no new load starts.
            if (await CancelTask())
            {
                lock (_locker)
                {
                    // A fresh token source is made for each load so cancelling this load cannot
                    // affect the next one.
                    _tokenSource = new CancellationTokenSource();
                    CancellationToken ct = _tokenSource.Token;

                    // Scope priority: not-assigned flag, then selected site, then selected
                    // customer, then everything.
                    if (_doLoadNotAssigned)
                    {
                        _customTask = DoLoadMeasurementsNotAssigned(ct);
                    }
                    else if (SelectedSite != null)
                    {
                        _customTask = DoLoadMeasurementsForSelectedSite(ct);
                    }
                    else if (SelectedCustomer != null)
                    {
                        _customTask = DoLoadMeasurementsForSelectedCustomer(ct);
                    }
                    else
                    {
                        _customTask = DoLoadMeasurements(ct);
                    }
                }

                try
                {
                    IsBusy = true;
                    // Cancellation and load errors are swallowed here so a cancelled load does not
                    // surface to callers.
                    await _customTask.ConfigureAwait(false);
                }
                catch { }

                // Re-raises the selection properties so bindings re-read them once the list has
                // been rebuilt.
                RaisePropertyChanged(nameof(SelectedSite));
                RaisePropertyChanged(nameof(SelectedCustomer));
                RaisePropertyChanged(nameof(SelectedMeasurement));
            }
        }

        /// <summary>
        /// Returns true when no load is pending or the pending one has finished and been released;
        /// false means it is still running and the caller must not start another.
        /// </summary>
        private async Task<bool> CancelTask()
        {
            if (_customTask != null)
            {
                bool canceled = false;
                try
                {
                    IsBusy = false;
                    // The list is cleared before cancelling, so rows from the old load that arrive
                    // late find no collection and are dropped by OnUpdateMeasurements.
                    Measurements = null;
                    RaisePropertyChanged(() => Measurements);
                    _tokenSource.Cancel();
                    // Blocks the calling thread until the cancelled load ends; a cancelled or
                    // faulted task throws here, which the empty catch absorbs.
                    if (!_customTask.IsCompleted)
                        _customTask.Wait();
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (_customTask?.IsCompleted == false || _customTask?.Status == TaskStatus.Running || _customTask?.Status == TaskStatus.WaitingToRun || _customTask?.Status == TaskStatus.WaitingForActivation)
                    {
                        canceled = false;
                    }
                    else
                    {
                        if (_customTask != null)
                        {
                            // A finished task is disposed and cleared so the next call sees no
                            // pending load.
                            _customTask.Dispose();
                            _customTask = null;
                        }
                        canceled = true;
                    }
                }
                return canceled;
            }
            return true;
        }

        private Task DoLoadMeasurementsNotAssigned(CancellationToken ct)
        {
            // Passing the token to Task.Run means that a load already cancelled before it starts
            // finishes as cancelled without running.
            return Task.Run(() =>
            {
                ct.ThrowIfCancellationRequested();
                MeasurementWrapper wrapper = new MeasurementWrapper();
                wrapper.LoadMeasurementsNotAssigned(OnInitMeasurements, OnUpdateMeasurements, ct);
            }, ct);
        }

        private Task DoLoadMeasurementsForSelectedSite(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                ct.ThrowIfCancellationRequested();
                MeasurementWrapper wrapper = new MeasurementWrapper();
                // SelectedSite is read on the pool thread when the task runs, not when the load
                // was requested.
                wrapper.LoadMeasurementsForSite(OnInitMeasurements, OnUpdateMeasurements, SelectedSite, ct);
            }, ct);
        }

        private async Task DoLoadMeasurementsForSelectedCustomer(CancellationToken ct)
        {
            MeasurementWrapper wrapper = new MeasurementWrapper();
            // Fails with a null reference if the customer was cleared before this runs; the caller
            // swallows such errors.
            await wrapper.LoadMeasurementsForCustomer(OnInitMeasurements, OnUpdateMeasurements, SelectedCustomer.ID, ct).ConfigureAwait(false);
        }

        private async Task DoLoadMeasurements(CancellationToken ct)
        {
            MeasurementWrapper wrapper = new MeasurementWrapper();
            await wrapper.LoadMeasurements(OnInitMeasurements, OnUpdateMeasurements, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// After a change to the list, refreshes the header and moves the default collection view's
        /// current item to the given index.
        /// </summary>
        private void UpdateMeasurementsView(int index = 0)
        {
            MakeHeader();
            if (Measurements?.Count == 0)
            {
                // An empty list sends null Modbus and MQTT devices on the token so listening views
                // can show that nothing is selected.
                MessengerInstance.Send<BaseSavedModbusDevice>(null, MessageToken);
                MessengerInstance.Send<SavedMqttDevice>(null, MessageToken);
            }
            else
            {
                var v = CollectionViewSource.GetDefaultView(Measurements);
                v.MoveCurrentToPosition(index);
            }
        }

        private void ToggelSelection(bool selected)
        {
            if (Measurements == null)
                return;
            foreach (var c in Measurements)
            {
                c.IsSelected = selected;
            }
        }

        /// <summary>
        /// Deletes the selected row in the background and returns the index to select next.
        /// </summary>
        private Task<int> DeleteMeasurementAsync(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                    ct.ThrowIfCancellationRequested();

                // Works on a copy so the bound collection is replaced as a whole instead of being
                // changed from a pool thread.
                List<IMeasurementDateContainer> cloneMeasurements = new List<IMeasurementDateContainer>(Measurements);

                Deleting = true;
                DeleteStatus = $"{Resources.Delete} (1/1)";

                // Selects the row before the deleted one: index 3 gives 2, while index 1 or 0
                // gives 0.
                int newIndex = SelectedIndex - 1 > 0 ? SelectedIndex - 1 : 0;
                DeleteMeasurementFromDB(SelectedMeasurement);

                cloneMeasurements.Remove(SelectedMeasurement);
                // Publishes the shortened copy as the new list and shows progress 1/1.
                OnDeleteStateUpdated(cloneMeasurements, 1, 1);

                return newIndex;
            }, ct);
        }

        private Task DeleteMeasurementsAsync(List<IMeasurementDateContainer> measurements, Action<List<IMeasurementDateContainer>, int, int> deleteStateUpdated, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }

                // Copy of the displayed list from which each deleted row is removed, then
                // published after every step.
                List<IMeasurementDateContainer> currentMeasurements = new List<IMeasurementDateContainer>(Measurements);

                Deleting = true;
                int currentCount = 1;
                DeleteStatus = $"{Resources.Delete} ({currentCount}/{measurements.Count})";

                // Deletes run in parallel, but the lock makes each database delete, list removal
                // and counter increment one step at a time, since the list and counter are shared.
                if (Parallel.ForEach(measurements, measurement =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        ct.ThrowIfCancellationRequested();
                    }
                    lock (_locker)
                    {
                        DeleteMeasurementFromDB(measurement);
                        currentMeasurements.Remove(measurement);
                        // Each step reports the counter and then increments it, so three items
                        // report 1, 2 and 3 in turn.
                        deleteStateUpdated?.Invoke(currentMeasurements, currentCount++, measurements.Count);
                    }
                }).IsCompleted)
                {
                    // IsCompleted is true only when every iteration ran, so the final report is
                    // skipped if the loop was stopped by cancellation or failure.
                    deleteStateUpdated?.Invoke(currentMeasurements, currentCount, measurements.Count);
                }
            }, ct);
        }

        /// <summary>
        /// Removes a measurement in this order: its site reference, then its images, then its
        /// repository record.
        /// </summary>
        private static void DeleteMeasurementFromDB(IMeasurementDateContainer measurement)
        {
            measurement.MeasurementDate.DeleteSiteReference();
            ImageHelper.DeleteImages(new AllMeasurementImages(measurement.MeasurementDate));
            measurement.MeasurementDate.DeleteFromRepo(false, true);
        }

        #endregion Private methods

        #region Update Methods

        /// <summary>
        /// Start callback handed to the loader; a new empty collection replaces the old one and
        /// bindings are told.
        /// </summary>
        private void OnInitMeasurements()
        {
            Measurements = new ObservableCollection<IMeasurementDateContainer>();
            RaisePropertyChanged(() => Measurements);
        }

        /// <summary>
        /// Row callback handed to the loader; a null row marks the end of loading and only clears
        /// the busy flag.
        /// </summary>
        private void OnUpdateMeasurements(IMeasurementDateContainer measurement)
        {
            if (measurement == null)
            {
                IsBusy = false;
            }
            else
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    {
                        // The list may have been cleared by a newer load's CancelTask before this
                        // queued call runs, in which case the row is dropped.
                        if (Measurements != null)
                        {
                            lock (_locker)
                            {
                                // Any error while adding a row is swallowed so one bad row does
                                // not stop the rest of the load.
                                try { Measurements.Add(measurement); }
                                catch { }
                            }
                            DeleteSelectedCommand.RaiseCanExecuteChanged();
                            DeleteAllSelectedCommand.RaiseCanExecuteChanged();
                            ImportCommand.RaiseCanExecuteChanged();
                            ExportSelectedCommand.RaiseCanExecuteChanged();
                            ExportCommand.RaiseCanExecuteChanged();
                            // Rebuilds the header after each row so the count shown grows as rows
                            // arrive.
                            MakeHeader();
                        }
                    }
                });
        }

        protected override void OnSelectedSiteChanged()
        {
            base.OnSelectedSiteChanged();
            MakeHeader();
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();

            // Unsaved customers leave the header and button title unchanged; saved or cleared
            // customers refresh both.
            if ((SelectedCustomer != null && SelectedCustomer.IsSavedInDB) || SelectedCustomer == null)
            {
                MakeHeader();
                BtnTitle = GetBtnTitle();
            }
        }

        private void OnUpdateExportCount(int currentCount, int maxCount) => OnUpdateCount(Resources.Export, currentCount, maxCount);

        private void OnUpdateImportCount(int currentCount, int maxCount) => OnUpdateCount(Resources.Import, currentCount, maxCount);

        /// <summary>
        /// A value of -1 in either count signals the end, which clears Deleting and with it IsBusy
        /// and the status text; otherwise the status reads like Export (3/10).
        /// </summary>
        private void OnUpdateCount(string text, int currentCount, int maxCount)
        {
            if (currentCount == -1 || maxCount == -1)
                Deleting = false;
            else
                DeleteStatus = $"{text} ({currentCount}/{maxCount})";
        }

        /// <summary>
        /// Replaces the bound collection with a new one built from the list, then shows the delete
        /// progress such as Delete (2/5).
        /// </summary>
        private void OnDeleteStateUpdated(List<IMeasurementDateContainer> measurements, int count, int total)
        {
            Measurements = new ObservableCollection<IMeasurementDateContainer>(measurements);
            RaisePropertyChanged(() => Measurements);
            DeleteStatus = $"{Resources.Delete} ({count}/{total})";
        }

        #endregion Update Methods

        #region Commands

        /// <summary>
        /// Applies the current ExpandAll value to every row and then flips it: starting at false,
        /// the first click collapses all and the next one expands all.
        /// </summary>
        public RelayCommand ToggleExpandCommand => new RelayCommand(() =>
        {
            if (Measurements == null)
                return;
            foreach (var c in Measurements)
            {
                c.IsExpanded = ExpandAll;
            }

            ExpandAll = !ExpandAll;
        });

        public RelayCommand SelectAllCommand => new RelayCommand(() => ToggelSelection(true));

        public RelayCommand DeselectAllCommand => new RelayCommand(() => ToggelSelection(false));

        private RelayCommand _deleteAllSelectedCommand;

        /// <summary>
        /// Built once and cached so that the RaiseCanExecuteChanged calls reach the instance bound
        /// to the view; enabled only when the list has rows and nothing is being deleted.
        /// </summary>
        public RelayCommand DeleteAllSelectedCommand => _deleteAllSelectedCommand ?? (_deleteAllSelectedCommand = new RelayCommand(() =>
        {
            // Only rows ticked via IsSelected are deleted, not the single selected measurement.
            List<IMeasurementDateContainer> measurements = Measurements.Where(m => m.IsSelected).ToList();

            if (measurements.Count == 0)
                return;

            string title = Resources.Delete;
            string message = $"{measurements.Count} {Resources.Measurements}\n\n{Resources.ReallyDelete}";

            if (MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            var deleteSource = new CancellationTokenSource();
            CancellationToken ct = deleteSource.Token;

            // The continuation runs on the synchronization context current when the command ran,
            // so refreshing the view and clearing Deleting happen on the UI thread.
            DeleteMeasurementsAsync(measurements, OnDeleteStateUpdated, ct).ContinueWith(t =>
            {
                try
                {
                    UpdateMeasurementsView();
                }
                finally
                {
                    Deleting = false;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }, () => Measurements?.Count > 0 && Deleting == false));

        private RelayCommand _deleteSelectedCommand;

        /// <summary>
        /// Cached like the bulk delete command; enabled only while a measurement is selected and
        /// nothing is being deleted.
        /// </summary>
        public RelayCommand DeleteSelectedCommand => _deleteSelectedCommand ?? (_deleteSelectedCommand = new RelayCommand(() =>
        {
            string title = Resources.Delete;
            string message = $"{Resources.Measurement}: {SelectedMeasurement.Info}\n\n{Resources.ReallyDelete}";

            if (MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            var deleteSource = new CancellationTokenSource();
            CancellationToken ct = deleteSource.Token;

            DeleteMeasurementAsync(ct).ContinueWith(t =>
            {
                try
                {
                    // Reading Result rethrows if the delete failed, but the finally still clears
                    // Deleting.
                    int index = t.Result;
                    UpdateMeasurementsView(index);
                }
                finally
                {
                    Deleting = false;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }, () => SelectedMeasurement != null && Deleting == false));

        private RelayCommand _exportCommand;

        /// <summary>
        /// Exports the one selected measurement, by its blob id, to a backup file; runs on the
        /// calling thread, with IsBusy set around the export.
        /// </summary>
        public RelayCommand ExportCommand => _exportCommand ?? (_exportCommand = new RelayCommand(() =>
        {
            SaveFileDialog sd = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia",
                RestoreDirectory = true
            };

            if (sd.ShowDialog() == true)
            {
                try
                {
                    IsBusy = true;
                    string message = $"{Resources.Measurement}: {SelectedMeasurement.Info}\n\n";
                    var image = MessageBoxImage.Asterisk;
                    if (RepositoryAccess.Repo.ExportMeasurement(SelectedMeasurement.MeasurementDate.BlobModel.ID, sd.FileName, true))
                    {
                        message += Resources.ExportSuccess;
                    }
                    else
                    {
                        message += Resources.ExportError;
                        image = MessageBoxImage.Hand;
                    }
                    MessageBox.Show(message, Resources.Export, MessageBoxButton.OK, image);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }, () => SelectedMeasurement != null && Deleting == false));

        private RelayCommand _exportSelectedCommand;

        public RelayCommand ExportSelectedCommand => _exportSelectedCommand ?? (_exportSelectedCommand = new RelayCommand(async () =>
        {
            // A deferred query, so it is evaluated again by Any and by the export, each time from
            // the current selection.
            IEnumerable<int> refIDs = Measurements.Where(m => m.IsSelected).Select(m => m.MeasurementDate.BlobModel.ID);

            if (refIDs.Any())
            {
                SaveFileDialog fd = new SaveFileDialog()
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia",
                    RestoreDirectory = true
                };

                if (fd.ShowDialog() == true)
                {
                    bool success = false;
                    try
                    {
                        Deleting = true;
                        // Progress arrives through OnUpdateExportCount, which updates the status
                        // text and clears Deleting when it receives -1.
                        success = await RepositoryAccess.Repo.ExportMeasurements(refIDs, fd.FileName, OnUpdateExportCount);
                    }
                    finally
                    {
                        Deleting = false;
                        // The result message lists the rows selected when the export finishes, not
                        // a snapshot taken before it started.
                        string message = $"{Resources.Measurements}: {string.Join(", ", Measurements.Where(m => m.IsSelected).Select(s => s.Info))} \n\n";
                        var image = MessageBoxImage.Asterisk;
                        if (success)
                        {
                            message += Resources.ExportSuccess;
                        }
                        else
                        {
                            message += Resources.ExportError;
                            image = MessageBoxImage.Hand;
                        }
                        MessageBox.Show(message, Resources.Export, MessageBoxButton.OK, image);
                    }
                }
            }
            else
            {
                MessageBox.Show(Resources.NoSelectedMeasurements);
            }
        }, () => Deleting == false));

        private RelayCommand _importCommand;

        /// <summary>
        /// Enabled whenever nothing is being deleted; a successful import sends the reload message,
        /// which this view also handles to reload the list.
        /// </summary>
        public RelayCommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(async () =>
        {
            OpenFileDialog fd = new OpenFileDialog()
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Filter = "SELROVIA backup files (*.mbu_selrovia) | *.mbu_selrovia",
                RestoreDirectory = true
            };

            if (fd.ShowDialog() == true)
            {
                bool success = false;
                try
                {
                    Deleting = true;
                    // Progress arrives through OnUpdateImportCount, which shares the same -1 end
                    // signal as export.
                    success = await RepositoryAccess.Repo.ImportMeasurement(fd.FileName, OnUpdateImportCount);
                }
                finally
                {
                    Deleting = false;
                    string message = string.Empty;
                    var image = MessageBoxImage.Asterisk;
                    if (success)
                    {
                        MessengerInstance.Send<object>(new object(), ViewModelLocator.ReloadMeasurements);
                        message = Resources.ImportSuccess;
                    }
                    else
                    {
                        message = Resources.ImportError;
                        image = MessageBoxImage.Hand;
                    }
                    MessageBox.Show(message, Resources.Import, MessageBoxButton.OK, image);
                }
            }
        }, () => Deleting == false));

        #endregion Commands

        #region IDisposable

        /// <summary>
        /// Managed cleanup runs only from Dispose(); both paths clear the list and mark the
        /// instance disposed so repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_customTask != null)
                    {
                        // The running load is cancelled and dereferenced, but its task object is
                        // disposed only if it has already completed.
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

                Measurements = null;

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses the finalizer because cleanup has already run.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable
    }
}
