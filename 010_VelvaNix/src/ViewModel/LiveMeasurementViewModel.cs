/*
 * Keeps a live measurement view bound to one measurement container at a time. When a
 * LiveMeasurementContainer message arrives, handlers are unhooked from the current container, the
 * new one is assigned and handlers are hooked onto it. Program and fuel selection messages update
 * the container's measure control and store the chosen ids in the settings. The selected table and
 * graph values are then published again through MakeSelection. Measure value and status events
 * drive StartReady and the CanExecute state of both start commands. A device disconnect clears the
 * container and sends null to the table and graph, and delete messages remove images and records
 * while a busy flag is shown.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using ClientModels;
using DatabaseClasses;
using VelvaNix.DataBase;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using VelvaNix.Model.ScreenCapture;
using System.Linq;
using SELROVIA.Command.Communication.CommandCommunication.RawValues;

namespace VelvaNix.ViewModel
{
    public class LiveMeasurementViewModel : BaseMeasurementViewModel
    {
        /// <summary>
        /// Set true in ConnectToContainer and false whenever the container is dropped, so it tracks
        /// whether a container is attached.
        /// </summary>
        private bool _isHeadVisible;
        /// <summary>
        /// True while the container holds at least one measure value; see OnMeasureValuesChanged.
        /// </summary>
        private bool _startReady;
        private RelayCommand<double> _startCommandWithMeasureProgram;
        private RelayCommand _startStoppCommand;
        public bool IsHeadVisible
        {
            get { return _isHeadVisible; }
            set { Set(ref _isHeadVisible, value); }
        }
        /// <summary>
        /// Moves the CheckSelection subscription from the old container's measure control to the
        /// new one, so only the current container triggers OnCheckSelection.
        /// </summary>
        public override MeasurementContainer Container
        {
            get
            {
                return base.Container;
            }
            set
            {
                // Handlers are only rewired when the reference changes, so assigning the same
                // container twice does not subscribe twice.
                if (Container != value)
                {
                    if (Container != null)
                    {
                        Container.MeasureControl.CheckSelection -= OnCheckSelection;
                    }
                    if (value != null)
                    {
                        value.MeasureControl.CheckSelection += OnCheckSelection;
                    }
                }
                base.Container = value;
            }
        }
        private void OnCheckSelection()
        {
            Container?.CheckSelectedControl();
            MakeSelection();
        }
        public LiveMeasurementViewModel()
        {
            // Does nothing until a LiveMeasurementContainer is assigned, because LoadSettings uses
            // a null-conditional call.
            LoadSettings();
            // A null selection skips the program update, but the selection is still checked and
            // republished.
            MessengerInstance.Register<SELROVIA.DADEx.Interface.ISelection>(this, "MeasurementSelected", (selectedMeasurement) =>
            {
                if (Container == null) return;
                if (selectedMeasurement != null)
                {
                    var devInfo = Container.DeviceInfo.DeviceInfo;

                    var resources = SELROVIA.DADEx.XmlResources.XmlRessourceFactory.Instance.GetResourceModelForDevice(devInfo.MIN.Serial, devInfo.Country.ToString());
                    // The container's own control loader wins; the device resources, looked up by
                    // MIN serial and country, are only the fallback.
                    IResourceLoader<Controls> controls = Container.MeasurementControl.Controls == null ? resources.ControlLoader : Container.MeasurementControl.Controls;
                    Container.MeasureControl.UpdateMeasureProgramName(selectedMeasurement, controls);
                    ClientModels.SettingsModel.GetInstance(VelvaNix.DataBase.RepositoryAccess.Repo).SelectedProgramId = Container.MeasureControl.SelectedMeasureId;
                }
                Container.CheckSelectedControl();
                MakeSelection();
                UndoSelectedIndex();
            });
            MessengerInstance.Register<SELROVIA.DADEx.Interface.ISelection>(this, "FuelSelected", (selectedFuel) =>
            {
                if (Container == null) return;
                if (selectedFuel != null)
                {
                    Container.MeasureControl.UpdateFuelName(selectedFuel);
                    ClientModels.SettingsModel.GetInstance(VelvaNix.DataBase.RepositoryAccess.Repo).SelectedFuelId = Container.MeasureControl.SelectedFuelId;
                }
                Container.CheckSelectedControl();
                MakeSelection();
                UndoSelectedIndex();
            });

            // Answers a value settings request with the current selected control and index of this
            // view model.
            MessengerInstance.Register<object>(this, ViewModelLocator.ValueSettingsToken, (obj) =>
            {
                MessengerInstance.Send(new VelvaNix.Helper.ValueSettingsParameter() {
                    SelectedControl = Container.MeasureControl.SelectedControl,
                    SelectedIndex = this.SelectedIndex
                });
            });
            // The order matters: DisconnectFromContainer must run while Container still holds the
            // old instance, or its handlers would stay attached. The setter then moves
            // CheckSelection, and ConnectToContainer hooks the new one.
            MessengerInstance.Register<LiveMeasurementContainer>(this, (container) =>
            {
                DisconnectFromContainer();
                Container = container;
                ConnectToContainer();
            });

            // Names, units and average points are awaited in turn before the graph is initialised,
            // so the graph starts with updated labels.
            MessengerInstance.Register<string>(this, "NamesAndUnits", async (s) =>
            {
                if (Container == null) return;
                await Container.MeasureValues.UpdateNamesAndUnits();
                await Container.MeasureValues.UpdateAvgPoints();
                BaseSelectedControl sc = Container.MeasureControl.SelectedControl;
                MessengerInstance.Send(sc.GraphValues, "InitLiveSelectedValuesGraph");
            });

            // An image file is deleted only when its repository entry was removed, and file errors
            // are ignored so the remaining images are still processed.
            MessengerInstance.Register<IMeasurementContainer>(this, "DeleteMeasurement", (container) =>
            {
                var allImages = new AllMeasurementImages(((IMeasurementDateContainer)container).MeasurementDate);
                foreach (var image in allImages.MeasurementImages)
                {
                    var fileName = image.Image.ImageUrl;
                    if (image.DeleteFromRepo(true))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception) { }
                    }
                }
                // The busy flag is raised before the record deletion starts on a long-running
                // task; deletion errors are swallowed.
                MessengerInstance.Send(true, ViewModelLocator.ToggleBusy);
                var t = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        (((IMeasurementDateContainer)container).MeasurementDate).DeleteFromRepo();
                    }
                    catch (Exception) { }
                }, TaskCreationOptions.LongRunning);
                var awaiter = t.GetAwaiter();
                // The awaiter continuation runs on the captured synchronization context and clears
                // the busy flag once the task ends, whether or not the deletion failed.
                awaiter.OnCompleted(() =>
                {
                    MessengerInstance.Send(false, ViewModelLocator.ToggleBusy);
                });
            });
        }

        /// <summary>
        /// Undoes everything ConnectToContainer hooks, except CheckSelection, which the Container
        /// setter handles; it does nothing when there is no container.
        /// </summary>
        private void DisconnectFromContainer()
        {
            if (Container != null)
            {
                IsHeadVisible = false;
                Container.Device.HasFocus = false;
                Container.DirectoryWriter.WrittenIDsChanged -= OnWrittenIDsChanged;
                Container.MeasureValues.MeasureValuesChanged -= OnMeasureValuesChanged;
                Container.Device.Disconnected -= HandleDisconnectEvent;
                var lcontainer = Container as LiveMeasurementContainer;
                if (lcontainer != null)
                {
                    lcontainer.MeasureStatusChanged -= OnMeasureStatusChanged;
                }
            }
        }
        private void ConnectToContainer()
        {
            if (Container != null)
            {
                IsHeadVisible = true;
                Container.Device.HasFocus = true;
                Container.DirectoryWriter.WrittenIDsChanged += OnWrittenIDsChanged;
                Container.MeasureValues.MeasureValuesChanged += OnMeasureValuesChanged;
                LoadSettings();
                Container.CheckSelectedControl();
                Container.MeasureControl.SelectedControl.LoadSelectedIDs();//Achtung! Auch in CheckSelectedControl: Alle Bindings im UI-Thread, Das hier nicht! Muss vor Send(-"-"-) kommen
                Container.Device.Disconnected += HandleDisconnectEvent;
                var lcontainer = Container as LiveMeasurementContainer;
                if (lcontainer != null)
                {
                    lcontainer.MeasureStatusChanged += OnMeasureStatusChanged;
                }
                MakeSelection();
                // Both commands depend on the device connection and the measure status of the new
                // container, so they are queried again.
                StartStoppCommand.RaiseCanExecuteChanged();
                StartCommandWithMeasureProgram.RaiseCanExecuteChanged();
            }
        }

        //Darf nicht neutral sein, da DispatcherHelper benutzt werden kann
        private void OnMeasureStatusChanged(Status measureStatus)
        {
            // On NotReachable, a Duotec-visible control is reset to the previous program, and
            // measure id 3 is switched to program 2. All other programs only show the
            // confirmation, if that is enabled. Device measuring is stopped in every NotReachable
            // case.
            if (measureStatus == Status.NotReachable)
            {
                if (Container.MeasureControl.SelectedControl.IsItemVisible == ItemVisibility.Duotec)
                {
                    var devInfo = Container.DeviceInfo.DeviceInfo;
                    var resources = SELROVIA.DADEx.XmlResources.XmlRessourceFactory.Instance.GetResourceModelForDevice(devInfo.MIN.Serial, devInfo.Country.ToString());
                    IResourceLoader<Controls> controls = Container.MeasurementControl.Controls == null ? resources.ControlLoader : Container.MeasurementControl.Controls;
                    var returnVal = Container.MeasureControl.ResetToPreviousProgram(controls);
                    Container.CheckSelectedControl();
                    MakeSelection();
                }
                else if (Container.MeasureControl.SelectedMeasureId == 3) //Duotec. See ControlDBModel
                {
                    Container.MeasureControl.UpdateMeasureProgramId(2);
                    if (AppSettingsModel.Instance.ShowConfirmWindow) MessengerInstance.Send<IMeasurementContainer>(Container, ViewModelLocator.ConfirmMeasurementToken);
                }
                else if (AppSettingsModel.Instance.ShowConfirmWindow) MessengerInstance.Send<IMeasurementContainer>(Container, ViewModelLocator.ConfirmMeasurementToken);
                Container.MeasureControl.SelectedControl.StopDeviceMeasuring();
            }
            // The status event may arrive off the UI thread, so the CanExecute refresh is
            // marshalled to the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                StartCommandWithMeasureProgram.RaiseCanExecuteChanged();
                StartStoppCommand.RaiseCanExecuteChanged();
            });

        }

        /// <summary>
        /// Publishes the selected control's table values with their visibility and its graph values
        /// on the two live tokens; it does nothing without a container.
        /// </summary>
        private void MakeSelection()
        {
            if (Container == null) return;
            Container.MakeSelection();
            BaseSelectedControl sc = Container.MeasureControl.SelectedControl;
            MessengerInstance.Send(new SelectedValuesMessage(sc.TableValues, sc.IsItemVisible), ViewModelLocator.LiveSelectedValuesTable);
            MessengerInstance.Send(sc.GraphValues, ViewModelLocator.UpdateLiveSelectedValuesGraph);
        }

        private void HandleDisconnectEvent(object sender, EventArgs e)
        {
            IsHeadVisible = false;
            // Handlers are removed before Container is set to null; the null assignment also drops
            // CheckSelection through the setter.
            DisconnectFromContainer();
            Container = null;
            // Sending null clears the live table and graph.
            MessengerInstance.Send<SelectedValues>(null, ViewModelLocator.LiveSelectedValuesTable);
            MessengerInstance.Send<SelectedValues>(null, ViewModelLocator.UpdateLiveSelectedValuesGraph);
        }

        private void LoadSettings()
        {
            (Container as LiveMeasurementContainer)?.LoadSettings();
        }

        public bool StartReady
        {
            get
            {
                return _startReady;
            }
            set
            {
                // Both commands depend on StartReady and are re-queried here. They are also
                // refreshed on status changes and reconnects.
                if (Set(ref _startReady, value))
                {
                    StartStoppCommand?.RaiseCanExecuteChanged();
                    StartCommandWithMeasureProgram?.RaiseCanExecuteChanged();
                }
            }
        }


        /// <summary>
        /// Installed as the container's CounterFinished callback by StartStoppCommand; it toggles
        /// the container again and then starts or stops device measuring according to StartReady.
        /// </summary>
        private void OnCounterFinished(TimeSpan ts)
        {
            (Container as LiveMeasurementContainer)?.StartStop();
            // Resolves to the public parameterless overload, because C# prefers a candidate that
            // needs no omitted optional arguments.
            StartDeviceMeasuring();
        }

        public RelayCommand<double> StartCommandWithMeasureProgram => _startCommandWithMeasureProgram ??
                    (_startCommandWithMeasureProgram = new RelayCommand<double>(StartDeviceMeasuring, StartCommandWithMeasureProgramCanExecute));

        private bool StartCommandWithMeasureProgramCanExecute(double arg)
        {
            try
            {
                // True only when StartReady holds and the live container's device is connected; a
                // missing container or connector gives false, and any exception also gives false.
                return StartReady ? (Container as LiveMeasurementContainer)?.Connector?.Device.IsConnected == true : false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Starts the selected control with the current measure id while StartReady holds;
        /// otherwise it stops device measuring.
        /// </summary>
        public void StartDeviceMeasuring()
        {
            if (StartReady)
            {
                Container.MeasureControl.SelectedControl.StartDeviceMeasuring(Container.MeasureControl.SelectedMeasureId);
            }
            else
            {
                Container.MeasureControl.SelectedControl.StopDeviceMeasuring();
            }
        }
        private void StartDeviceMeasuring(double measureProgramId = -1)
        {
            var measureControl = Container.MeasureControl;
            // The double argument is truncated to an int, so 2.0 becomes program 2; the id is
            // stored before the control starts.
            measureControl.UpdateMeasureProgramId((int)measureProgramId);
            measureControl.SelectedControl.StartDeviceMeasuring((int)measureProgramId);
            // 255 is used unless purge limits are allowed. In that case the CO limit is read for
            // SelectedMeasureId, which now holds the program just set.
            byte limit = 255;
            if (measureControl.SelectedControl.IsPurgeLimitAllowed)
            {
                var dbm = ControlDBModel.GetControlDBModelForKey(VelvaNix.DataBase.RepositoryAccess.Repo, measureControl.SelectedMeasureId);
                limit = (byte)dbm.CoLimit;
            }
            measureControl.StartMeasurement(limit);
        }
        protected void OnWrittenIDsChanged(DirectoryWriter writer)
        {
            MakeSelection();
        }
        protected void OnMeasureValuesChanged(AllMeasureValues measureValues)
        {
            if (Container != null)
            {
                // A null Collection makes the comparison false; for example, three values give
                // true and an empty list gives false.
                StartReady = Container.MeasureValues.Collection?.Count > 0;
                MessengerInstance.Send(Container.MeasureControl.SelectedControl.GraphValues, ViewModelLocator.UpdateLiveSelectedValuesGraph);
            }
        }

        public override void Cleanup()
        {
            // The device of a live container is disconnected if needed and disposed before the
            // locator and base cleanup run.
            var device = (Container as LiveMeasurementContainer)?.Connector?.Device;
            if (device != null)
            {
                if (device.IsConnected) device.Disconnect();
                device.Dispose();
            }
            ViewModelLocator.Cleanup();
            base.Cleanup();
        }

        public bool IsCommentEditing
        {
            get { return true; }
        }
        public RelayCommand StartStoppCommand => _startStoppCommand ??
             (_startStoppCommand = new RelayCommand(() =>
             {
                 var cont = (Container as LiveMeasurementContainer);
                 if (cont != null)
                 {
                     if (MarkerHelper.IsDuotecMode && cont.MeasureStatus == Status.NotReachable)
                     {
                        //Duotec messages are deactivated for duotec, so we send the ShowConfirmation=false and activate the display of the message after measurement has finished
                         AppSettingsModel.Instance.ShowConfirmWindow = false;
                         //, when duotec is activated, we change "MeasureControl.SelectedMeasureId" to gas-measurement
                         //For that we set the index. SelectedIndex is already set to 0=ADF-gas measurement, but for databinding it still needs a set from the UI-thread
                         SelectedIndex = 1;
                     }
                     cont.CounterFinished = OnCounterFinished; //Needs to be sure that this call is performed everytime.
                     // StartStop toggles the container, and the parameterless StartDeviceMeasuring
                     // then starts or stops the device according to StartReady.
                     cont.StartStop();
                     StartDeviceMeasuring();
                 }
             }
            , () =>
            {
                // Enabled only with StartReady and a connected device. When the status is not
                // NotReachable, the selected control's IsStopAllowed must also hold, and a missing
                // control counts as allowed. For example, a running measurement with IsStopAllowed
                // false disables the command.
                var canExecute = false;
                if (StartReady)
                {
                    var lcontainer = Container as LiveMeasurementContainer;
                    if (lcontainer != null)
                    {
                        canExecute = lcontainer.Connector.Device.IsConnected;
                        if (lcontainer.MeasureStatus != Status.NotReachable)
                            canExecute &= lcontainer.MeasureControl?.SelectedControl?.IsStopAllowed ?? true;
                    }
                    return (canExecute) && StartReady;
                }
                else
                    return false;
            }));

        /// <summary>
        /// A new command is created on every read; the false argument is MvvmLight's
        /// keepTargetAlive flag, not a CanExecute value.
        /// </summary>
        public RelayCommand EditCommentCommand =>
            new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseSecondWindow), false);
    }
}
