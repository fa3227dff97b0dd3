/*
 * Abstract base for a Modbus device that turns parsed device data into status, live, graph and
 * table value collections and stores the device as a blob. A derived class supplies the device
 * model, the graph token and the handling of live responses, and it must set _deviceParser before
 * calling MakeModbusValues. MakeModbusValues fills the name, status values, live values and any
 * firmware update. MakeSelectedValues then builds the graph and table collections through a
 * selected control that is created on first use. The Boolean result of Set decides when
 * DeviceStateChanged fires and when IsInitialStateSet is cleared.
 */
using CommandCommunication.Interface;
using CommandCommunication.Model;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DatabaseClasses;
using SELROVIA.Modbus.Models.Controls;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models;
using SELROVIA.Modbus.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SELROVIA.Modbus.Models.Values;
using ClientModels.Interfaces;
using SELROVIA.Modbus.Collections;
using ClientModels.Models.Measurement;

namespace SELROVIA.Modbus.Devices
{
    public abstract class ModbusDevice : BlobContainer, IDisposable, IMeasurementContainer, IMeasurementDateContainer
    {
        public event Action<DeviceState> DeviceStateChanged;
        public virtual event Action<IMeasurementContainer> LoadingFinished;

        public const string InitModbusLiveSelectedValuesGraph = "InitModbusLiveSelectedValuesGraph";
        public const string UpdateModbusLiveSelectedValuesGraph = "UpdateModbusLiveSelectedValuesGraph";
        public const string InitModbusSavedSelectedValuesGraph = "InitModbusSavedSelectedValuesGraph";
        public const string UpdateModbusSavedSelectedValuesGraph = "UpdateModbusSavedSelectedValuesGraph";
        DeviceState _deviceState = DeviceState.None;
        /// <summary>
        /// Derived classes must assign this before MakeModbusValues or GetBlobData, because both
        /// read it without a null check; until then DeviceID reports 0.
        /// </summary>
        protected DeviceJsonParser _deviceParser;
        MeasurementDate _measurement;
        MeasurementComment _comment;
        StatusValueCollection _statusValues;
        LiveValueCollection _liveValues;
        SelectedValues _graphValues;
        SelectedValues _tableValues;
        string _name;
        public abstract IMRUDeviceModel Device { get; }
        BaseSelectedControl _selectedControl;
        protected abstract string GetInitGraphToken();
        public abstract Task OnLiveValueSuccess(List<byte> response);
        bool _hasFocus;
        bool _isSelected;
        bool _busy;
        bool _isExpanded = true;


        protected bool _isDisposed = false;

        /// <summary>
        /// Keeps UpdateAvgPoints runs from overlapping, so two resets of the same value lists never
        /// interleave.
        /// </summary>
        private readonly object _avgPointsLock = new object();

        protected ModbusDevice(ISelectedControlRepository repo)
        {
            HasFocus = false;
            // The repository object must implement both IBlobRepository and
            // ISelectedControlRepository, because this cast throws InvalidCastException otherwise
            // and SelectedControl later casts Repo back.
            Repo = (IBlobRepository)repo;
        }

        ~ModbusDevice()
        {
            Dispose(false);
        }

        public Firmwareupdate Firmwareupdate { get; private set; }
        public ConnectionType ConnectionType => ConnectionType.Modbus;

        public int DeviceID => _deviceParser != null ? _deviceParser.DeviceID : 0;

        public IBlobRepository BlobRepo => Repo;

        public MeasurementDate MeasurementDate
        {
            // Created lazily, so reading this always gives a ModbusDate bound to Repo, even if
            // nothing was assigned.
            get { return _measurement ?? (_measurement = new ModbusDate(Repo)); }
            set { Set(ref _measurement, value); }
        }

        public MeasurementComment Comment
        {
            get
            {
                // Rebuilds the cached comment whenever the current measurement's blob ID differs
                // from it, for example after MeasurementDate is replaced; a null cache also
                // compares unequal, so the first read creates one.
                if (_comment?.ID != MeasurementDate.BlobModel.ID)
                {
                    _comment = new MeasurementComment(MeasurementDate);
                }

                return _comment;
            }
        }

        #region INotifyPropertyChanged
        public StatusValueCollection StatusValues
        {
            get { return _statusValues; }
            set { Set(ref _statusValues, value); }
        }

        public LiveValueCollection LiveValues
        {
            get { return _liveValues; }
            set { Set(ref _liveValues, value); }
        }

        public SelectedValues GraphValues
        {
            get { return _graphValues; }
            set { Set(ref _graphValues, value); }
        }

        public SelectedValues TableValues
        {
            get { return _tableValues; }
            set { Set(ref _tableValues, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        public BaseSelectedControl SelectedControl
        {
            // Created on first access with the derived class's init graph token and an empty
            // second argument; the as cast yields null if Repo lacks that interface.
            get { return _selectedControl ?? (_selectedControl = new ModbusSelectedControl(this, Repo as ISelectedControlRepository, GetInitGraphToken(), "")); }
            set
            {
                Set(ref _selectedControl, value);
            }
        }

        public DeviceState DeviceState
        {
            get { return _deviceState; }
            set
            {
                // The event fires only when Set reports that the stored state actually changed.
                if (Set(ref _deviceState, value))
                {
                    DeviceStateChanged?.Invoke(_deviceState);
                }
            }
        }

        public bool HasFocus
        {
            get { return _hasFocus; }
            set
            {
                // A real change of focus marks the initial state as not yet set again.
                if (Set(ref _hasFocus, value))
                    IsInitialStateSet = false;
            }
        }

        public bool IsInitialStateSet { get; set; }
        #endregion

        #region IMeasurementContainer
        /// <summary>
        /// Reuses the device ID, so it is 0 until a parser is loaded.
        /// </summary>
        public int MeasureType => DeviceID;

        public IList<IMeasureValue> AllValues
        {
            // Returns a new list on every call, empty when LiveValues is null, so callers can
            // modify it without touching the collection.
            get { return LiveValues != null ? new List<IMeasureValue>(LiveValues.Cast<IMeasureValue>()) : new List<IMeasureValue>(); }
        }

        public string Info => Name;
        public string FuelName => "";

        public virtual string ConnectionDescription
        {
            get { return $"{ConnectionType}"; }
            protected set { }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        public virtual bool IsBusy
        {
            get { return _busy; }
            set { Set(ref _busy, value); }
        }
        #endregion

        public string GetDescription()
        {
            return Name;
        }

        protected override int GetTypeID()
        {
            return 203;
        }

        public override byte[] GetBlobData()
        {
            using (var sw = new StringWriter())
            {
                var ser = JsonSerializer.CreateDefault();
                // Serialises the parser's device tree as the Root type, and the JSON text is
                // returned as UTF-8 bytes.
                ser.Serialize(sw, _deviceParser.Device, typeof(Root));
                return Encoding.UTF8.GetBytes(sw.ToString());
            }
        }

        /// <summary>
        /// The success callback receives this container rather than the device model passed by
        /// Device.Connect.
        /// </summary>
        public Task Connect(Action<IMeasurementContainer> onSuccess, Action<Exception> onError)
        =>
            Device?.Connect(
                (device) => { onSuccess?.Invoke(this); },
                onError);

        protected virtual Task MakeModbusValues(bool busNames = false)
        {
            return Task.Run(() =>
            {
                // Runs inside Task.Run, so these property setters execute on a thread-pool thread.
                Name = _deviceParser.Name;
                StatusValues = new StatusValueCollection(_deviceParser.GetStatusValues(false), Repo);
                LiveValues = new LiveValueCollection(_deviceParser.GetLiveValues(busNames), Repo);
                // Firmwareupdate is only replaced when update values exist; otherwise it keeps its
                // earlier value, which starts as null.
                var updateValues = _deviceParser.GetUpdateValues();
                if (updateValues.Any())
                {
                    Firmwareupdate = new Firmwareupdate(updateValues);
                }
            });
        }

        public virtual Task MakeSelectedValues()
        {
            if (SelectedControl != null)
            {
                // The selected IDs must be loaded before MakeCollections builds the collections
                // from them.
                SelectedControl.LoadSelectedIDs();
                return SelectedControl.MakeCollections()
                    .ContinueWith(t =>
                    {
                        // Rethrows any fault from MakeCollections, so the returned task faults and
                        // the properties are not assigned.
                        t.GetAwaiter().GetResult();
                        GraphValues = SelectedControl.GraphValues;
                        TableValues = SelectedControl.TableValues;
                    });
            }
            return Task.CompletedTask;
        }

        public virtual Task UpdateAvgPoints()
        {
            return Task.Run(() =>
            {
                lock (_avgPointsLock)
                {
                    // Every value is cast to ModbusValue<float> and reset in parallel from a copy
                    // of its own ValueList, so the reset never reads the list it is rewriting.
                    Parallel.ForEach(AllValues, item => ((ModbusValue<float>)item).ResetValues(new List<DateValue>(item?.ValueList)));
                }
            });
        }

        /// <summary>
        /// Blob responses need no handling at this level.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
        }

        /// <summary>
        /// Holds no resources of its own; the flag only makes a repeated call do nothing, and
        /// derived classes override this to release theirs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                }


                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Disposal is already done, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }
    }
}
