/*
 * Drives a live measurement session from the messenger: a broadcast LiveMeasurementContainer is
 * adopted by detaching handlers from the old container and attaching them to the new one, program
 * and fuel choices are applied to its MeasureControl and stored in settings, and value-settings,
 * names-and-units and delete requests are answered. Whenever the selection may have changed,
 * CheckSelectedControl runs, then MakeSelection, and afterwards the selected control's table and
 * graph values are published. Measure values decide StartReady, which with the device connection
 * gates the start commands; a finished run leads to confirmation or a program reset. Cleanup
 * disconnects and disposes the device.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Runtime.CompilerServices;
using Xml2CSharp;
using System.Threading.Tasks;
using DadexModels.Model;
using DadexModels.Model.Commands;
using SELROVIA.DADEx.Types;
using ClientModels.Interfaces;
using SELROVIA.DADEx.Interface;
using VelvaNix.Database;
using CommandCommunication;
using VelvaNix.Helper;
using ClientModels.Models;
using DatabaseClasses;
using System.IO;
using ClientModels.Models.Measurement;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Model;
using VelvaNix.Message;

namespace VelvaNix.ViewModel.Dadex
{
    public class LiveMeasurementViewModel : BaseMeasurementViewModel 
    {
        #region private properties
        private bool _isHeadVisible;
        private bool _startReady;
        private RelayCommand<double> _startCommandWithMeasureProgram;
        private RelayCommand _startStoppCommand;
        #endregion

        #region constructor
        public LiveMeasurementViewModel()
        {
            // Does nothing unless Container is already a LiveMeasurementContainer;
            // ConnectToContainer repeats it once a container arrives.
            LoadSettings();

            // Same tokens LiveGeneralViewModel listens on, so one broadcast choice is applied here
            // and resets the menu index there.
            MessengerInstance.Register<SELROVIA.DADEx.Interface.ISelection>(this, "MeasurementSelected",
                (selectedMeasurement) => SetSelectedMeasurement(selectedMeasurement));
            MessengerInstance.Register<SELROVIA.DADEx.Interface.ISelection>(this, "FuelSelected", (selectedFuel) => SetSelectedFuel(selectedFuel));
            // Answers the request sent by the general view model's SelectValueCommand with the
            // selected control and this view model's index.
            MessengerInstance.Register<object>(this, ViewModelLocator.ValueSettingsToken, (obj) =>
            {
                MessengerInstance.Send<ValueSettingsParameter>(new ValueSettingsParameter()
                {
                    SelectedControl = Container.MeasureControl.SelectedControl,
                    SelectedIndex = SelectedIndex
                });
            });

            MessengerInstance.Register<LiveMeasurementContainer>(this, (container) =>
            {               
                // Detaching must run while Container still points at the old container, or its
                // handlers stay subscribed; the setter moves ProgramIdUpdated on its own.
                DisconnectFromContainer();
                Container = container;
                ConnectToContainer();
            });

            // Ignored without a container; the two updates run one after the other before the
            // graph is re-initialised from the selected control's graph values.
            MessengerInstance.Register<string>(this, "NamesAndUnits", async (s) =>
            {
                if (Container == null) return;
                
                await Container.MeasureValues.UpdateNamesAndUnits();
                await Container.MeasureValues.UpdateAvgPoints();

                var sc = Container.MeasureControl.SelectedControl;
                MessengerInstance.Send<SelectedValues>(sc.GraphValues, "InitLiveSelectedValuesGraph");
            });

            MessengerInstance.Register<IMeasurementContainer>(this, "DeleteMeasurement", (container) =>
            {
                // An image file is deleted from disk only after its repository delete reports
                // success; the path is read before that delete, and file errors are ignored.
                var allImages = new AllMeasurementImages((container as IMeasurementDateContainer).MeasurementDate);
                foreach (var image in allImages.MeasurementImages)
                {
                    var tempUrl = image.Image.ImageUrl;
                    if (image.DeleteFromRepo(waitCursor: true))
                    {
                        try
                        {
                            File.Delete(tempUrl);
                        }
                        catch (Exception) { }
                    }
                }

                // Busy is switched on, then the measurement date is deleted on a long-running task
                // whose exceptions are swallowed; the handler returns without waiting.
                MessengerInstance.Send(true, ViewModelLocator.ToggleBusy);
                var t = Task.Factory.StartNew(() =>
                {
                    try
                    {                        
                        var b = (container as IMeasurementDateContainer).MeasurementDate.DeleteFromRepo(waitCursor: false);
                    }
                    catch (Exception) { }
                },TaskCreationOptions.LongRunning);

                // The awaiter continuation switches busy off when the task ends, resuming on the
                // synchronization context captured here.
                var a = t.GetAwaiter();
                a.OnCompleted(() =>
                {
                    MessengerInstance.Send(false, ViewModelLocator.ToggleBusy);
                });
            });
        }
        #endregion

        #region public properties
        public bool IsHeadVisible { get => _isHeadVisible; set => Set(ref _isHeadVisible, value); }
        public override MeasurementContainer Container 
        {
            get => base.Container;
            set
            {
                // Only a real change of reference moves the ProgramIdUpdated subscription, so
                // assigning the same container twice never subscribes twice; the base value is
                // assigned either way.
                if (Container != value)
                {
                    if(Container != null)
                    {
                        Container.MeasureControl.ProgramIdUpdated -= OnProgramIdUpdated;
                    }
                    if(value != null)
                    {
                        value.MeasureControl.ProgramIdUpdated += OnProgramIdUpdated;
                    }
                }               
                                
                base.Container = value;
            }
        }

        /// <summary>
        /// Always true; there is no setter.
        /// </summary>
        public bool IsCommentEditing { get => true; }

        public bool StartReady
        {
            get => _startReady;
            set
            {
                if (Set(ref _startReady, value))
                {
                    // Dispatched so the command refresh runs on the UI thread whichever thread
                    // sets StartReady.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        StartStoppCommand?.RaiseCanExecuteChanged();
                    });                   
                }
            }
        }
        #endregion

        #region private methods       
        /// <summary>
        /// A null selection skips the fuel update and settings write but still re-checks and
        /// re-runs the selection; UndoSelectedIndex follows only after that selection has
        /// completed.
        /// </summary>
        private async void SetSelectedFuel(ISelection selectedFuel)
        {
            if (selectedFuel != null)
            {
                Container.MeasureControl.UpdateFuelName(selectedFuel);

                var appSettings = SettingsModel.GetInstance(RepositoryAccess.Repo);
                appSettings.SelectedFuelId = Container.MeasureControl.SelectedFuelId;
            }

            Container.CheckSelectedControl();
            await MakeSelectionAsync();

            UndoSelectedIndex();
        }

        /// <summary>
        /// Same pattern as SetSelectedFuel; the program name is resolved through the container's
        /// control set, or the device resources' loader when that is null.
        /// </summary>
        private async void SetSelectedMeasurement(ISelection selectedMeasurement)
        {
            if (selectedMeasurement != null)
            {
                var controls = Container.MeasurementControl?.Controls;
                var controlLoader = (IResourceLoader<Controls>)controls ?? GetResources().ControlLoader;

                Container.MeasureControl.UpdateMeasureProgramName(selectedMeasurement, controlLoader);

                var appSettings = SettingsModel.GetInstance(RepositoryAccess.Repo);
                appSettings.SelectedProgramId = Container.MeasureControl.SelectedMeasureId;
            }
            
            Container.CheckSelectedControl();
            await MakeSelectionAsync();

            UndoSelectedIndex();
        }

        /// <summary>
        /// Settings and the selected control's IDs load before handlers are attached, and the start
        /// commands refresh only after the first selection is made and published.
        /// MeasureStatusChanged is hooked only for live containers.
        /// </summary>
        protected virtual async void ConnectToContainer()
        {
            if (Container != null)
            {
                IsHeadVisible = true;
                Container.Device.HasFocus = true;
                LoadSettings();

                Container.CheckSelectedControl();

                Container.MeasureControl.SelectedControl.LoadSelectedIDs();
                Container.DirectoryWriter.WrittenIDsChanged += OnWrittenIDsChanged;
                Container.MeasureValues.MeasureValuesChanged += OnMeasureValuesChanged;

                Container.Device.Disconnected += OnDisconnected;

                var container = Container;
                var liveContainer = container as LiveMeasurementContainer;

                if (liveContainer != null)
                {
                    liveContainer.MeasureStatusChanged += OnMeasureStatusChanged;
                }        

                await MakeSelectionAsync();

                StartStoppCommand.RaiseCanExecuteChanged();
                StartCommandWithMeasureProgram.RaiseCanExecuteChanged();
            }          
        }

        /// <summary>
        /// Removes exactly what ConnectToContainer added; it uses the current Container, so it must
        /// run before that property is replaced or cleared.
        /// </summary>
        private void DisconnectFromContainer()
        {
            if (Container != null)
            {
                IsHeadVisible = false;
                Container.Device.HasFocus = false;

                Container.DirectoryWriter.WrittenIDsChanged -= OnWrittenIDsChanged;
                Container.MeasureValues.MeasureValuesChanged -= OnMeasureValuesChanged;

                Container.Device.Disconnected -= OnDisconnected;
                if (Container is LiveMeasurementContainer liveContainer)
                {
                    liveContainer.MeasureStatusChanged -= OnMeasureStatusChanged;
                }
            }
        }

        /// <summary>
        /// Completed task without a container. The continuation runs whether MakeSelection
        /// succeeded or faulted, and reads the selected control only then, so the published table
        /// values, visibility and graph values reflect the new selection.
        /// </summary>
        private Task MakeSelectionAsync()
        {
            if (Container == null) return Task.CompletedTask;

            return Container.MakeSelection().ContinueWith((t) =>
            {
                var sc = Container.MeasureControl.SelectedControl;
                MessengerInstance.Send(new SelectedValuesMessage(sc.TableValues,sc.IsItemVisible), ViewModelLocator.LiveSelectedValuesTable);
                MessengerInstance.Send(sc.GraphValues, ViewModelLocator.UpdateLiveSelectedValuesGraph);
            });           
        }

        /// <summary>
        /// Resource model looked up by device serial and country string; needs a container with
        /// device info.
        /// </summary>
        protected XmlResourceModel GetResources()
        {
            DeviceInfo32 min = Container.DeviceInfo.DeviceInfo;
            var ret = XmlRessourceFactory.Instance
                .GetResourceModelForDevice(min.MIN.Serial, $"{min.Country}");
            return ret;
        }

        /// <summary>
        /// A missing or non-live container is skipped.
        /// </summary>
        private void LoadSettings()
        {
            ((Container as LiveMeasurementContainer))?.LoadSettings();            
        }

        /// <summary>
        /// A call with no arguments binds here rather than to the private overload with an optional
        /// parameter. It starts the selected control with the selected measure id when StartReady
        /// is true and stops it otherwise.
        /// </summary>
        public void StartDeviceMeasuring()
        {
            if (StartReady)
                Container.MeasureControl.SelectedControl.StartDeviceMeasuring(Container.MeasureControl.SelectedMeasureId);
            else
                Container.MeasureControl.SelectedControl.StopDeviceMeasuring();
        }

        /// <summary>
        /// Reached from StartCommandWithMeasureProgram; the double is truncated to int, e.g. 2.0
        /// becomes 2, and the default -1 passes through as -1.
        /// </summary>
        private void StartDeviceMeasuring(double measureProgramId = -1)
        {
            MeasureControl measureControl = Container.MeasureControl;
            measureControl.UpdateMeasureProgramId((int)measureProgramId);
            measureControl.SelectedControl.StartDeviceMeasuring((int)measureProgramId);
            // 255 stands unless the selected control allows a purge limit; comparing with true
            // treats a null flag as not allowed.
            var purgeLimit = byte.MaxValue;
            if (measureControl.SelectedControl.IsPurgeLimitAllowed == true)
            {
                // Looked up by SelectedMeasureId, read after the program id update above.
                var control = ControlDBModel.GetControlDBModelForKey(RepositoryAccess.Repo, measureControl.SelectedMeasureId);
                purgeLimit = (byte)control.CoLimit;                
            }

            measureControl.StartMeasurement(purgeLimit);
        }
        protected virtual void ShowConfirmMessage()
        {
            // With confirmation enabled the container is sent on the UI thread for confirmation;
            // otherwise the measurements are only reloaded.
            if (AppSettingsModel.Instance.ShowConfirmWindow)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => MessengerInstance.Send<IMeasurementContainer>(Container, ViewModelLocator.ConfirmMeasurementToken));
            }
            else
            {
                MessengerInstance.Send(new object(), "ReloadMeasurements");
            }
        }

        #endregion

        #region eventhandler       
        /// <summary>
        /// Detaches while the old container is still set, then clears Container, which also drops
        /// ProgramIdUpdated, and sends a null table and graph so listeners empty their views.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e)
        {
            IsHeadVisible = false;

            DisconnectFromContainer();
            Container = null;

            MessengerInstance.Send(new SelectedValuesMessage(null, default), ViewModelLocator.LiveSelectedValuesTable);
            MessengerInstance.Send((SelectedValues)null, ViewModelLocator.UpdateLiveSelectedValuesGraph);
        }

        /// <summary>
        /// Only Stopped (the run has finished) triggers follow-up work. Temporary programs revert to the previous program
        /// instead of asking for confirmation. In every finished case the device measuring is
        /// stopped, and command state is refreshed for any status.
        /// </summary>
        protected virtual async void OnMeasureStatusChanged(Status measureStatus)
        {
            if (measureStatus == Status.Stopped)
            {
                if (Container.MeasureControl.SelectedControl.IsItemVisible == ItemVisibility.TEMPORARY)
                {
                    var controls = Container.MeasurementControl?.Controls;                    
                    var controlLoader = (IResourceLoader<Controls>)controls ?? GetResources().ControlLoader;

                    // The control set or resource loader resolves the previous program; the
                    // selection is then re-checked and republished before device measuring is
                    // stopped below.
                    Container.MeasureControl.ResetToPreviousProgram(controlLoader);

                    Container.CheckSelectedControl();
                    await MakeSelectionAsync();
                }
                else if (Container.MeasureControl.SelectedMeasureId == 3)
                {
                    // A finished run whose measure id is 3 is switched to id 2 before confirmation
                    // is requested.
                    Container.MeasureControl.UpdateMeasureProgramId(2);
                    ShowConfirmMessage();
                }               
                else
                {
                    ShowConfirmMessage();
                }

                Container.MeasureControl.SelectedControl.StopDeviceMeasuring();
            }
            // Dispatched so CanExecuteChanged is raised on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                StartCommandWithMeasureProgram.RaiseCanExecuteChanged();
                StartStoppCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Raised by the current container's MeasureControl, subscribed in the Container setter;
        /// without a container both calls do nothing.
        /// </summary>
        private async void OnProgramIdUpdated()
        {
            Container?.CheckSelectedControl();
            await MakeSelectionAsync();
        }

        /// <summary>
        /// Toggles the live container again, then the parameterless overload starts or stops the
        /// selected control according to StartReady.
        /// </summary>
        private void OnCounterFinished(TimeSpan ts)
        {
            (Container as LiveMeasurementContainer)?.StartStop();
            StartDeviceMeasuring();
        }

        protected void OnWrittenIDsChanged(DirectoryWriter writer)
        {
            // The selection task is not awaited; the handler returns at once.
            MakeSelectionAsync();
        }

        protected void OnMeasureValuesChanged(AllMeasureValues measureValues)
        {
            if (Container == null) return;
            // A null collection makes the comparison false, as does an empty one; one value gives
            // true. The graph is republished on every change.
            StartReady = Container.MeasureValues.Collection?.Count > 0;

            MessengerInstance.Send(Container.MeasureControl.SelectedControl.GraphValues, ViewModelLocator.UpdateLiveSelectedValuesGraph);
        }
        #endregion

        #region commands
        public RelayCommand<double> StartCommandWithMeasureProgram => _startCommandWithMeasureProgram ?? (_startCommandWithMeasureProgram = new RelayCommand<double>(arg =>
        {
            StartDeviceMeasuring(arg);
        }, arg =>
        {
            // Needs StartReady and a connected device on a live container; a non-live container
            // gives null, which is not equal to true, and any exception while reading the chain
            // gives false.
            try
            {
                return StartReady && (Container as LiveMeasurementContainer)?.Connector?.Device.IsConnected == true;
            }
            catch (Exception)
            {
            }                                   
            return false;
        }));

        public RelayCommand StartStoppCommand => _startStoppCommand ?? (_startStoppCommand = new RelayCommand(() =>
        {
            if (Container is LiveMeasurementContainer con)
            {
                // In Duotec mode, pressing while stopped turns the confirm window off in the app
                // settings and sets SelectedIndex to 1.
                if(MarkerHelper.IsDuotecMode && con.MeasureStatus == Status.Stopped)
                {
                    AppSettingsModel.Instance.ShowConfirmWindow = false;
                    SelectedIndex = 1;
                }
                // Removing before adding keeps one OnCounterFinished subscription however often
                // the command runs.
                con.CounterFinished -= OnCounterFinished;
                con.CounterFinished += OnCounterFinished;

                con.StartStop();
                // The container is toggled first, then the parameterless overload starts or stops
                // device measuring according to StartReady.
                StartDeviceMeasuring();
            }                        
        },() =>
        {
            // While a run is not stopped, stopping also needs IsStopAllowed, where a null control
            // or flag counts as allowed; without StartReady or a live container the result is
            // false.
            bool isConnected = false;
            if (StartReady)
            {
                if(Container is LiveMeasurementContainer con)
                {
                    isConnected = con.Connector.Device.IsConnected;
                    if (con.MeasureStatus != Status.Stopped)
                        isConnected = isConnected && (con.MeasureControl?.SelectedControl?.IsStopAllowed ?? true);

                }                
                return isConnected && StartReady;
            }
            return false;          
        }));

        /// <summary>
        /// A new command instance is built on every read; it only asks for the second window to
        /// close.
        /// </summary>
        public RelayCommand EditCommentCommand => new RelayCommand(() =>
            {
               MessengerInstance.Send(new object(), ViewModelLocator.CloseSecondWindow);                
            });
        #endregion

        #region cleanup
        /// <summary>
        /// The device is disconnected only while connected but disposed whenever one exists, before
        /// the locator and base cleanup run.
        /// </summary>
        public override void Cleanup()
        {           
            var device = (Container as Model.LiveMeasurementContainer)?.Connector?.Device;
            if (device != null)
            {
                if(device.IsConnected) device.Disconnect();
                device.Dispose();
            }

            ViewModelLocator.Cleanup();

            base.Cleanup();
        }
        #endregion
    }
}
