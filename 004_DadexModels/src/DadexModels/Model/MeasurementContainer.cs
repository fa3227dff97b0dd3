/*
 * Extends the stored-measurement container with a live session. Measurement IDs, directory writer
 * and measure values are created on first access with the shared repository, and their errors are
 * routed to the container's connection-error handler. State changes from the assigned device are
 * re-raised as this container's DeviceStateChanged. CheckSelectedControl turns
 * MeasureControl.ControlsID into a control object and stores it on MeasureControl. MakeSelection
 * runs that check when nothing is selected and returns the control's MakeCollections task. The
 * SelectedControl getter blocks on MakeSelection. Subclasses supply the connection details and the
 * init graph token given to every control.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DadexModels.Model.Commands;
using ClientModels.Models.Measurement;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DadexModels.Model
{
    public abstract class MeasurementContainer : MeasurementDateContainer, IMeasurementContainer
    {
        #region Rohdaten
        /// <summary>
        /// Backing fields for properties that are filled lazily on first read.
        /// </summary>
        private MeasurementIDsModel _measurementIDs;
        private DirectoryWriter _directoryWriter;
        #endregion
        private AllMeasureValues _measureValues;
        private IMRUDeviceModel _device;

        /// <summary>
        /// Copies the current collection into a new list on each call, so callers can add or remove
        /// items without touching MeasureValues. Reading it creates MeasureValues if it does not
        /// exist yet.
        /// </summary>
        public IList<IMeasureValue> AllValues => new List<IMeasureValue>(MeasureValues.Collection);

        /// <summary>
        /// connection type (bluetooth / USB)
        /// </summary>
        public abstract ConnectionType ConnectionType { get; }
        public abstract string ConnectionDescription { get; }
        /// <summary>
        /// Reads the selected measure id from MeasureControl, which the base class creates on first
        /// access.
        /// </summary>
        public int MeasureType => MeasureControl.SelectedMeasureId;

        public MeasurementIDsModel MeasurementIDs
        {
            get
            {
                // The error handler is attached only when the getter creates the instance here; an
                // instance assigned through the setter gets no subscription from this class.
                if (_measurementIDs == null)
                {
                    _measurementIDs = new MeasurementIDsModel(Repo);
                    ConnectToOnConnectionError(_measurementIDs);
                }

                return _measurementIDs;
            }
            set { Set(ref _measurementIDs, value); }
        }

        public DirectoryWriter DirectoryWriter
        {
            get
            {
                if (_directoryWriter == null)
                {
                    _directoryWriter = new DirectoryWriter(Repo);
                    ConnectToOnConnectionError(_directoryWriter);
                }
                return _directoryWriter;
            }
            set { Set(ref _directoryWriter, value); }
        }
        public AllMeasureValues MeasureValues
        {
            get
            {
                if (_measureValues == null)
                {
                    // Receives the DeviceInfo instance that exists at creation time, so DeviceInfo
                    // is itself created first if needed.
                    _measureValues = new AllMeasureValues(Repo, DeviceInfo);
                    ConnectToOnConnectionError(_measureValues);
                }

                return _measureValues;
            }
            set { Set(ref _measureValues, value); }
        }

        public IMRUDeviceModel Device
        {
            get { return _device; }
            set
            {
                // Detaches from the previous device before the field changes, so a replaced device
                // stops reaching OnDeviceStatusChanged.
                if (_device != null)
                {
                    _device.DeviceStateChanged -= OnDeviceStatusChanged;
                }
                // ObservableObject.Set returns true only when the value actually changed; the
                // handler is attached only in that case and only for a non-null device.
                if (Set(ref _device, value) && _device != null)
                {
                    _device.DeviceStateChanged += OnDeviceStatusChanged;
                }
            }
        }



        /// <summary>
        /// Forwards to the base constructor, which loads the measurement's stored models from the
        /// database by the date's blob ID.
        /// </summary>
        protected MeasurementContainer(MeasurementDate measurementDate)
            : base(measurementDate) { }

        /// <summary>
        /// Starts without loading anything; models are created lazily against the given repository.
        /// </summary>
        protected MeasurementContainer(ISelectedControlRepository repo)
            : base(repo) { }

        public virtual event Action<IMeasurementContainer> LoadingFinished;
        public event Action<DeviceState> DeviceStateChanged;


        /// <summary>
        /// When no control is selected, this blocks the calling thread until the selection and its
        /// MakeCollections task finish. Task.WaitAll rethrows a task failure as an
        /// AggregateException.
        /// </summary>
        public BaseSelectedControl SelectedControl
        {
            get
            {
                if (MeasureControl.SelectedControl == null)
                {
                    Task.WaitAll(new[] { MakeSelection() });
                }
                return MeasureControl.SelectedControl;
            }
        }

        /// <summary>
        /// Returns MeasureControl's combined program and fuel name.
        /// </summary>
        public string GetDescription()
        {
            return MeasureControl.ProgramAndFuelName;
        }


        /// <summary>
        /// Value passed to the constructor of every selected-control class; it is requested again
        /// each time a control is built.
        /// </summary>
        protected abstract string GetInitGraphToken();


        /// <summary>
        /// An already selected control is used as is, without comparing it to the current
        /// ControlsID. Otherwise CheckSelectedControl chooses one before MakeCollections is called
        /// on it.
        /// </summary>
        public Task MakeSelection()
        {
            if (MeasureControl.SelectedControl == null)
            {
                CheckSelectedControl();
            }

            return MeasureControl.SelectedControl.MakeCollections();
        }

        public void CheckSelectedControl()
        {
            // Any exception while choosing or constructing a control is caught and discarded, so
            // the previous selection, or none, stays in place.
            try
            {
                // Nothing is rebuilt while the stored control already carries the current
                // ControlsID.
                if (MeasureControl.SelectedControl != null && MeasureControl.SelectedControl.ControlsID == MeasureControl.ControlsID)
                {
                    return;
                }

                BaseSelectedControl selectedControl;
                // Maps the program ID to a control class. A null ID yields a
                // DefaultSelectedControl with an empty ID, and any unlisted ID yields a
                // DefaultSelectedControl with that ID. Some IDs share a class: "MeasCombNoDraft"
                // uses MeasCombustionControl, "MeasBHKWProg1" to "MeasBHKWProg20" use
                // MeasBiogasControl, and "MeasDichtKurz" uses MeasDruckPruefControl.
                switch (MeasureControl.ControlsID)
                {
                    case null:
                        selectedControl = new DefaultSelectedControl(this, Repo, GetInitGraphToken(), "");
                        break;
                    case "MeasCombustion":
                        selectedControl = new MeasCombustionControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasCO":
                        selectedControl = new MeasCOControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "StartZero":
                        selectedControl = new StartZeroControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasRing":
                        selectedControl = new MeasRingControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTest":
                        selectedControl = new MeasTestControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasSolid":
                        selectedControl = new MeasSolidControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;

                    case "MeasFree3":
                        selectedControl = new MeasFree3Control(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasFree4":
                        selectedControl = new MeasFree4Control(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;

                    case "MeasCOEnv":
                        selectedControl = new MeasCOEnvControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasCombNoDraft":
                        selectedControl = new MeasCombustionControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasHeatCheck":
                        selectedControl = new MeasHeatCheckControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasDiffPress":
                        selectedControl = new MeasDiffPressControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasFlow":
                        selectedControl = new MeasFlowControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasBelast":
                        selectedControl = new MeasTRGIBelastPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasDicht":
                        selectedControl = new MeasTRGIDichtPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasGebrauch":
                        selectedControl = new MeasTRGIGebrauchPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasLeitPruef":
                        selectedControl = new MeasTRGILeitPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasFluePruef":
                        selectedControl = new MeasTRGIFluePruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasDruckPruef":
                        selectedControl = new MeasDruckPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTRFFest":
                        selectedControl = new MeasTRFFestControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTRWIBelDN50":
                        selectedControl = new MeasTRWIBelDN50Control(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTRWIBelDN100":
                        selectedControl = new MeasTRWIBelDN100Control(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasPressverbind":
                        selectedControl = new MeasPressverbindControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasMetallverbind":
                        selectedControl = new MeasMetallverbindControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasKunstoffrohre":
                        selectedControl = new MeasKunstoffrohreControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasAbwasserDWA":
                        selectedControl = new MeasAbwasserDWAControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasAbwasserATV":
                        selectedControl = new MeasAbwasserATVControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTRFDicht":
                        selectedControl = new MeasTRFDichtControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasAllmeas":
                        selectedControl = new MeasAllgMeasControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasPressure":
                        selectedControl = new MeasPreasure(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasTemperature":
                        selectedControl = new MeasTemperatureControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasAnemometeraux":
                        selectedControl = new MeasAnemometerauxControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasFeuchtAux":
                        selectedControl = new MeasFeuchtAuxControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "Meas4Pa":
                        selectedControl = new Meas4PaTestControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasSavRegler":
                        selectedControl = new MeasSavReglerControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "NoMeasAvailable":
                        selectedControl = new NoMeasAvailableControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "Start30sMW":
                        selectedControl = new Start30sMWControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasBiogas":
                        selectedControl = new MeasBiogasControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    // All twenty program variants fall through to the same biogas control; each
                    // keeps its own ID string as ControlsID.
                    case "MeasBHKWProg1":
                    case "MeasBHKWProg2":
                    case "MeasBHKWProg3":
                    case "MeasBHKWProg4":
                    case "MeasBHKWProg5":
                    case "MeasBHKWProg6":
                    case "MeasBHKWProg7":
                    case "MeasBHKWProg8":
                    case "MeasBHKWProg9":
                    case "MeasBHKWProg10":
                    case "MeasBHKWProg11":
                    case "MeasBHKWProg12":
                    case "MeasBHKWProg13":
                    case "MeasBHKWProg14":
                    case "MeasBHKWProg15":
                    case "MeasBHKWProg16":
                    case "MeasBHKWProg17":
                    case "MeasBHKWProg18":
                    case "MeasBHKWProg19":
                    case "MeasBHKWProg20":
                        selectedControl = new MeasBiogasControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    case "MeasDichtKurz":
                        selectedControl = new MeasDruckPruefControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                    default:
                        selectedControl = new DefaultSelectedControl(this, Repo, GetInitGraphToken(), MeasureControl.ControlsID);
                        break;
                }
                if (selectedControl != null)
                {
                    // A new control is stored when its type or its ControlsID differs, so an ID change
                    // between programs with the same control class (e.g. "MeasCombustion" to
                    // "MeasCombNoDraft") replaces the existing instance.
                    if ((MeasureControl.SelectedControl == null) || (MeasureControl.SelectedControl.GetType() != selectedControl.GetType())
                        || (MeasureControl.SelectedControl.ControlsID != selectedControl.ControlsID))
                    {
                        MeasureControl.SelectedControl = selectedControl;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Hook for subclasses, run after the device reports a successful connection and before the
        /// caller's onSuccess.
        /// </summary>
        protected virtual void ConnectToDevice() { }
        /// <summary>
        /// With no Device set, the null-conditional call returns null instead of a task. onError is
        /// handed straight to the device.
        /// </summary>
        public Task Connect(Action<IMeasurementContainer> onSuccess, Action<System.Exception> onError)
        {
            return Device?.Connect(device =>
            {
                ConnectToDevice();
                onSuccess?.Invoke(this);
            }, onError);
        }

        /// <summary>
        /// Re-raises the device's state change on this container so listeners do not have to track
        /// device replacement.
        /// </summary>
        private void OnDeviceStatusChanged(DeviceState status)
        {
            DeviceStateChanged?.Invoke(status);
        }
    }
}
