using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Model;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.ViewModel.Cymemex.Dadex
{
    public class CymemexExtrasLiveViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards SelectedMeasurement changes and the additions to _exchangeMeasurements; Monitor
        /// locks are reentrant, so the setter may set itself again while holding it.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// Created fresh by each submit and filled by OnLoadingFinished, one entry per loaded done
        /// measurement.
        /// </summary>
        private List<DataExchangeMeasurement> _exchangeMeasurements;
        private LiveMeasurementContainer _container;
        /// <summary>
        /// Non-null while a submit is running; InitContainer, a failed load and a successful write
        /// set it back to null.
        /// </summary>
        private CymemexItemsCreator _cymemexItemsCreater = null;
        private ObservableCollection<CymemexBaseControl> _requiredMeasurements;
        private CymemexBaseControl _selectedMeasurement;
        private ICommand _submitCommand;

        public CymemexExtrasLiveViewModel()
        {
            // Registered without a token, so every LiveMeasurementContainer sent on the default
            // channel re-initialises this view model.
            MessengerInstance.Register<LiveMeasurementContainer>(this, container => InitContainer(container));
            MessengerInstance.Register<DadexModels.Model.Status>(this, "CYMEMEX_EXTRAS", status => OnMeasureStatusChanged(status));
        }

        public ObservableCollection<CymemexBaseControl> RequiredMeasurements
        {
            get => _requiredMeasurements;
            set
            {
                // CanExecuteChanged is raised only when the whole collection is replaced; code
                // that edits the collection in place raises it itself.
                if (Set(ref _requiredMeasurements, value))
                    DispatcherHelper.CheckBeginInvokeOnUI(() => {
                        (SubmitCommand as RelayCommand)?.RaiseCanExecuteChanged();
                    });
            }
        }

        /// <summary>
        /// Recomputed on every read by filtering the current collection, so it reflects in-place
        /// adds and removes.
        /// </summary>
        public List<CymemexBaseControl> DoneMeasurements => RequiredMeasurements.Where(m => m is CymemexDoneControl).ToList();

        public CymemexBaseControl SelectedMeasurement
        {
            get => _selectedMeasurement;
            set
            {
                lock (_locker)
                {
                    if (Set(ref _selectedMeasurement, value))
                    {
                        MessengerInstance.Send(_selectedMeasurement as SELROVIA.DADEx.Interface.ISelection, "MeasurementSelected");
                        if (!(_selectedMeasurement is CymemexTodoControl) && _selectedMeasurement is CymemexSavedControl saved)
                        {
                            // Works on a copy and assigns a new collection at the end, so bound
                            // views see one replacement and SubmitCommand is re-evaluated through
                            // the RequiredMeasurements setter.
                            var controlsList = RequiredMeasurements.ToList();

                            RemoveDuplicatesFrom<CymemexTodoControl>(controlsList, _selectedMeasurement);
                            CymemexDoneControl done = new CymemexDoneControl(saved);
                            MoveFromDoneToSaved(controlsList, done);
                            // The swap happens only when the new done control equals the saved
                            // one; otherwise the saved control stays and the done control is not
                            // added.
                            if (done.Equals(saved)) { controlsList.Remove(saved); controlsList.Add(done); }

                            // Re-enters this setter under the same lock; null is not a saved
                            // control, so that pass only sends the empty selection.
                            SelectedMeasurement = null;
                            RequiredMeasurements = new ObservableCollection<CymemexBaseControl>(controlsList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null container is stored, but nothing is hooked and nothing is deleted.
        /// </summary>
        private void InitContainer(LiveMeasurementContainer container)
        {
            _container = container;
            if (_container != null)
            {
                _container.MeasureProgramStrings.ControlsChanged += OnControlsChanged;

                // Starting a new container clears all stored Cymemex measurements and cancels any
                // submit in progress.
                RepositoryAccess.Repo.DeleteAllCymemexMeasurements();
                _cymemexItemsCreater = null;
            }
        }

        /// <summary>
        /// Each done control with the same Number is replaced by a saved control built from it and
        /// appended to the end; the ToList snapshot lets the loop change the list.
        /// </summary>
        private static void MoveFromDoneToSaved(IList<CymemexBaseControl> list, CymemexDoneControl done)
        {
            if (list.Any(m => m.Number == done.Number && m is CymemexDoneControl))
                foreach (CymemexDoneControl item in list.Where(m => m.Number == done.Number && m is CymemexDoneControl).Select(m => m as CymemexDoneControl).ToList())
                    if (list.Remove(item)) list.Add(new CymemexSavedControl(item));
        }

        /// <summary>
        /// Removes every entry of type T with the control's Number, using a snapshot so the list
        /// can change while it is walked.
        /// </summary>
        private void RemoveDuplicatesFrom<T>(IList<CymemexBaseControl> list, CymemexBaseControl control)
        {
            foreach (var item in list.Where(meas => meas.Number == control.Number && meas is T).ToList())
                list.Remove(item);
        }

        private IEnumerable<CymemexTodoControl> GetTodoMeasurements()
        {
            // A required measurement without a measure program (REQ_MEAS_DUST gives -1) is left out.
            foreach (var requiredMeasurementNr in GetSELROVIAControlNrs())
                if (GetControl(requiredMeasurementNr) is ControlsControl control)
                    yield return new CymemexTodoControl(control);
        }

        /// <summary>
        /// Looks in the container's current controls first and falls back to the device resources,
        /// marking a fallback control as not available; returns null when neither has the number.
        /// </summary>
        private ControlsControl GetControl(int number)
        {
            if (_container.MeasurementControl.Controls != null && _container.MeasurementControl.Controls.XMLFields.Control.Any(control => control.Number.Equals(number)))
                return _container.MeasurementControl.Controls.XMLFields.Control.FirstOrDefault(control => control.Number.Equals(number));
            else
            {
                var ctrl = GetResources().ControlLoader.XMLFields.Control.FirstOrDefault(control => control.Number.Equals(number));
                if (ctrl != null)
                    ctrl.IsAvailable = false;
                return ctrl;
            }
        }

        private IEnumerable<CymemexSavedControl> GetCymemexSavedMeasurements()
        {
            // Each stored blob of type ID 100 becomes one saved control, read lazily each time the
            // sequence is enumerated.
            var blobs = RepositoryAccess.Repo.GetBlobsWithTypID(100, true);
            foreach (var blob in blobs)
            {
                var measurement = new DadexModels.Model.MeasurementDateContainer(new DadexModels.Model.DadexDate(RepositoryAccess.Repo) { BlobModel = blob }, true);
                // Loads the measurement's controls from the repository by blob ID and applies them
                // before the selected measure ID is read.
                measurement.MeasurementControl.LoadFromRepo(measurement.MeasurementDate.BlobModel.ID, false);
                measurement.UpdateControls(measurement.MeasurementControl.Controls?.XMLFields);
                var date = measurement.MeasurementDate.Date.Value;
                // A stored measurement whose selected measure ID maps to no control is left out.
                if (GetControl(measurement.MeasureControl.SelectedMeasureId) is ControlsControl control)
                    yield return new CymemexSavedControl(control, date, measurement);
            }
        }

        /// <summary>
        /// Yields one control number per flag set in SingleStart.RequiredMeasurements, in enum
        /// order, and nothing when SingleStart is null.
        /// </summary>
        public IEnumerable<int> GetSELROVIAControlNrs()
        {
            if (CymemexEncoding.SingleStart == null)
                yield break;
            foreach (RequiredMeasurementsType type in Enum.GetValues(typeof(RequiredMeasurementsType)))
                if (CymemexEncoding.SingleStart.RequiredMeasurements.HasFlag(type))
                    yield return GetSELROVIAControlNrForCymemexType(type);
        }

        private int GetSELROVIAControlNrForCymemexType(RequiredMeasurementsType type)
        {
            var resources = GetResources();
            // Matches the enum member's name against CymemexName in the device's mapping table; a
            // missing mapping gives -1.
            var nr = resources.CymemexToSELROVIAControls.XMLFields.CymemexToSELROVIAControl.FirstOrDefault(c => c.CymemexName.Equals(type.ToString()))?.SELROVIANumber;
            return nr ?? -1;
        }

        private SELROVIA.DADEx.XmlResources.XmlResourceModel GetResources()
        {
            var info = _container.DeviceInfo.DeviceInfo;
            // Resources are chosen by the device's serial number and country, so _container must
            // be set before any lookup.
            var resources = SELROVIA.DADEx.XmlResources.XmlRessourceFactory.Instance.GetResourceModelForDevice(info.MIN.Serial, $"{info.Country}");
            return resources;
        }

        private void OnControlsChanged(Controls controls)
        {
            List<CymemexBaseControl> ctls = new List<CymemexBaseControl>(GetTodoMeasurements());
            ctls.AddRange(GetCymemexSavedMeasurements());
            DispatcherHelper.CheckBeginInvokeOnUI(() => RequiredMeasurements = new ObservableCollection<CymemexBaseControl>(ctls));
        }

        private void OnMeasureStatusChanged(DadexModels.Model.Status status)
        {
            // Only SaveDone is acted on, and an empty store changes nothing.
            if (status == DadexModels.Model.Status.SaveDone)
            {
                var savedMeasureList = GetCymemexSavedMeasurements().Cast<CymemexBaseControl>().ToList();
                if (savedMeasureList.Count > 0)
                {
                    // Distinct relies on the controls' own equality to drop repeated stored
                    // measurements.
                    var uniqueSavedMeasureList = savedMeasureList.Distinct().ToList();
                    var fuels = GetResources().FuelLoader.XMLFields.Fuel;
                    // When any stored measurement's fuel is not among the device's fuels, the user
                    // is asked whether to import; answering No deletes the mismatching ones that
                    // are not already listed.
                    if (!uniqueSavedMeasureList.All(meas => fuels.Contains(meas.Measurement.MeasureControl.Fuel)))
                    {
                        if (MessageBox.Show(VelvaNix.Properties.Resources.WrongFuel + "\n" + Resources.Import + "?", Resources.Import, MessageBoxButton.YesNo) == MessageBoxResult.No)
                        {
                            var fuelItems = uniqueSavedMeasureList.Where(meas => !fuels.Contains(meas.Measurement.MeasureControl.Fuel));
                            foreach (var item in fuelItems.ToList())
                                if (!RequiredMeasurements.Contains(item))
                                {
                                    RepositoryAccess.Repo.DeleteCymemexMeasurement(item.Measurement.MeasurementDate.BlobModel.ID);
                                    uniqueSavedMeasureList.Remove(item);
                                }
                        }
                    }

                    // A done control is replaced by the first stored one with the same ValueID and
                    // a later Date, for example done at 10:00 and saved at 10:05; the used entry
                    // is removed so the final loop does not add it again.
                    if (RequiredMeasurements.Any(m => m is CymemexDoneControl))
                        foreach (var done in RequiredMeasurements.Where(m => m is CymemexDoneControl).ToList())
                        {
                            var lastSaved = uniqueSavedMeasureList.Select(m => m as CymemexSavedControl).FirstOrDefault(saved => saved.ValueID == done.ValueID && saved.Date > done.Date);
                            if (lastSaved != null)
                                DispatcherHelper.UIDispatcher.Invoke(() => {
                                    RequiredMeasurements.Add(new CymemexDoneControl(lastSaved));
                                    RequiredMeasurements.Remove(done);
                                    uniqueSavedMeasureList.Remove(lastSaved);
                                });
                        }
                    if (RequiredMeasurements.Any(m => m is CymemexTodoControl))
                        foreach (var todo in RequiredMeasurements.Where(m => m is CymemexTodoControl).ToList())
                        {
                            var lastSaved = uniqueSavedMeasureList.Select(m => m as CymemexSavedControl).FirstOrDefault(saved => saved.ValueID == todo.ValueID);
                            if (lastSaved != null)
                                DispatcherHelper.UIDispatcher.Invoke(() => {
                                    RequiredMeasurements.Add(new CymemexDoneControl(lastSaved));
                                    RequiredMeasurements.Remove(todo);
                                    uniqueSavedMeasureList.Remove(lastSaved);
                                });
                        }

                    // Whatever stored measurements are left are added unless an equal control is
                    // already listed.
                    foreach (var item in uniqueSavedMeasureList)
                        if (!RequiredMeasurements.Contains(item))
                            DispatcherHelper.UIDispatcher.Invoke(() => RequiredMeasurements.Add(item));

                    DispatcherHelper.UIDispatcher.Invoke(() => {
                        (SubmitCommand as RelayCommand)?.RaiseCanExecuteChanged();
                    });

                    // With no required measurement flags, the newest entry by Date is selected,
                    // and the setter turns it into a done control if it is a saved one; a null
                    // SingleStart compares unequal to 0, so nothing is selected then.
                    if (CymemexEncoding.SingleStart?.RequiredMeasurements == 0)
                        SelectedMeasurement = RequiredMeasurements.OrderBy(meas => meas.Date).LastOrDefault();
                }
            }
        }

        /// <summary>
        /// Called once per loaded done measurement; null marks a failed load, which cancels a
        /// running submit and shows ImportError once.
        /// </summary>
        private void OnLoadingFinished(CommandCommunication.Interface.IMeasurementContainer measurement)
        {
            if (measurement == null)
            {
                if (_cymemexItemsCreater != null)
                {
                    _cymemexItemsCreater = null;
                    MessageBox.Show(Resources.ImportError);
                }
                return;
            }
            if (measurement is DadexModels.Model.SavedMeasurementContainer saved)
            {
                var exchMeas = new DataExchangeMeasurement
                {
                    DeviceInfo = saved.DeviceInfo,
                    MeasurementDate = saved.MeasurementDate,
                    MessInfo = saved.MeasureControl,
                    Date = saved.MeasurementDate.Date.Value,
                    MeasureValues = saved.MeasureValues
                };
                // A measurement with the same date and ControlsID as one already collected is not
                // added twice.
                lock (_locker)
                    if (!_exchangeMeasurements.Any(meas => meas.MeasurementDate.Date == exchMeas.MeasurementDate.Date && meas.MessInfo.ControlsID == exchMeas.MessInfo.ControlsID))
                        _exchangeMeasurements.Add(exchMeas);
            }
            // The combined result is built only when every done measurement has been collected.
            if (DoneMeasurements.Count == _exchangeMeasurements.Count)
            {
                lock (_locker)
                    if (_cymemexItemsCreater != null && _cymemexItemsCreater.MakeSingleResultWith(_exchangeMeasurements))
                    {
                        // When MakeSingleResultWith or Write returns false, _cymemexItemsCreater
                        // stays set and the stored measurements are kept.
                        if (CymemexHelper.Instance.Write(_cymemexItemsCreater.Xml))
                        {
                            _cymemexItemsCreater = null;
                            RepositoryAccess.Repo.DeleteAllCymemexMeasurements();
                            CymemexHelper.Instance.Close();
                        }
                    }
            }
        }

        /// <summary>
        /// lock(this) keeps two clicks from starting two submits; a submit starts only when none is
        /// in progress.
        /// </summary>
        public ICommand SubmitCommand => _submitCommand ?? (_submitCommand = new RelayCommand(() =>
        {
            lock (this)
            {
                if (_cymemexItemsCreater == null)
                {
                    _cymemexItemsCreater = new CymemexItemsCreator(_container);
                    _exchangeMeasurements = new List<DataExchangeMeasurement>();
                    foreach (CymemexDoneControl done in DoneMeasurements)
                    {
                        // The container is not kept; its result arrives through the
                        // OnLoadingFinished callback.
                        DadexModels.Model.SavedMeasurementContainer measurement = new DadexModels.Model.SavedMeasurementContainer(done.Measurement.MeasurementDate, OnLoadingFinished);
                    }
                }
            }
        }, () => RequiredMeasurements != null && !RequiredMeasurements.Any(m => m is CymemexTodoControl)));
    }
}
