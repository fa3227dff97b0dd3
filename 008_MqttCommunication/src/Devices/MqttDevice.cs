/*
 * Base class for remote MQTT measurement devices; it exposes live, graph and table values and
 * saves the device description as a blob. The constructor sets up the repository and an MQTT
 * client service, and subscribes to its own state event so that reaching Connected builds the
 * selected-value collections. Subclasses supply the device model, measure type and graph token,
 * and must fill _deviceCreator before MakeValues, Info or GetBlobData run, because all three read
 * it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClientModels.Interfaces;
using ClientModels.Models.Measurement;
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DatabaseClasses;
using MqttCommunication.Collections;
using MqttCommunication.Helper;
using MqttCommunication.Models;
using MqttCommunication.Service;
using SELROVIA.Modbus.Models.Controls;
using SELROVIA.Modbus.Types;
using Newtonsoft.Json;

namespace MqttCommunication.Devices
{
    public abstract class MqttDevice : BlobContainer, IDisposable, IMeasurementContainer, IMeasurementDateContainer
    {
        public const string InitMqttLiveSelectedValuesGraph = "InitMqttLiveSelectedValuesGraph";
        public const string UpdateMqttLiveSelectedValuesGraph = "UpdateMqttLiveSelectedValuesGraph";
        public const string InitMqttSavedSelectedValuesGraph = "InitMqttSavedSelectedValuesGraph";
        public const string UpdateMqttSavedSelectedValuesGraph = "UpdateMqttSavedSelectedValuesGraph";

        /// <summary>
        /// Not assigned in this class. Any read before a subclass sets it throws
        /// NullReferenceException.
        /// </summary>
        protected SavedDeviceCreator _deviceCreator;

        public MqttDevice(IBaseRepository repo)
        {
            // The cast throws InvalidCastException unless the repository also implements
            // IBlobRepository.
            this.Repo = (IBlobRepository)repo;
            ClientService = new MqttClientService();

            // Subscribing here means every later change of DeviceState, including the first one,
            // reaches the handler.
            DeviceStateChanged += MqttDevice_DeviceStateChanged;
        }

        /// <summary>
        /// Being async void, an exception from MakeSelectedValues does not reach the code that set
        /// DeviceState.
        /// </summary>
        private async void MqttDevice_DeviceStateChanged(DeviceState deviceState)
        {
            if (deviceState == DeviceState.Connected)
                await MakeSelectedValues();
        }

        public MqttClientService ClientService { get; private set; }

        public MqttConnectionControlModel ConnectionControl { get; set; }
        public abstract int MeasureType { get; }
        public int DeviceID { get; set; }
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }
        public abstract IMRUDeviceModel Device { get; }
        public ConnectionType ConnectionType => ConnectionType.Remote;
        public string ConnectionDescription => "Remote";
        public IBlobRepository BlobRepo => Repo;
        /// <summary>
        /// Builds a new list on every read and gives an empty list while LiveValues is null.
        /// </summary>
        public IList<IMeasureValue> AllValues => LiveValues == null ? new List<IMeasureValue>() : LiveValues.Cast<IMeasureValue>().ToList();
        /// <summary>
        /// The event fires only when Set reports a real change. Assigning Connected twice therefore
        /// rebuilds the selected values only once.
        /// </summary>
        public DeviceState DeviceState { get { return _deviceState; } set { if (Set(ref _deviceState, value)) DeviceStateChanged?.Invoke(_deviceState); } }
        /// <summary>
        /// Created lazily on the first read if no value was assigned.
        /// </summary>
        public MeasurementDate MeasurementDate { get { return _measurementDate ?? (_measurementDate = new MqttDate(Repo)); } set { Set(ref _measurementDate, value); } }
        /// <summary>
        /// Created lazily on first read. This calls the abstract GetInitGraphToken, so the subclass
        /// must be able to answer it by then.
        /// </summary>
        public BaseSelectedControl SelectedControl { get { return _selectedControl ?? (_selectedControl = new ModbusSelectedControl(this, Repo as ISelectedControlRepository, GetInitGraphToken(), "")); } set { Set(ref _selectedControl, value); } }
        public string Info { get { return _deviceCreator.Name; } }
        public string FuelName { get { return "Remote"; } }
        public LiveMqttValuesCollection LiveValues { get { return _liveValues; } set { Set(ref _liveValues, value); } }
        public SelectedValues GraphValues { get { return _graphValues; } set { Set(ref _graphValues, value); } }
        public SelectedValues TableValues { get { return _tableValues; } set { Set(ref _tableValues, value); } }

        #region Connect
        /// <summary>
        /// Wraps the success callback so the caller gets this container rather than the underlying
        /// device model.
        /// </summary>
        public Task Connect(Action<IMeasurementContainer> onSuccess, Action<Exception> onError)
        {
            return Device.Connect(device =>
            {
                onSuccess(this);
            }, onError);
        }
        #endregion

        #region GetDescription

        public string GetDescription()
        {
            return Name;
        }

        #endregion

        #region MakeValues

        /// <summary>
        /// Runs on the thread pool, so property-change notifications from these setters come from a
        /// background thread. busNames is passed unchanged to the creator.
        /// </summary>
        protected virtual Task MakeValues(bool busNames = false)
        {
            return Task.Run(() =>
            {
                DeviceID = _deviceCreator.DeviceID;
                Name = _deviceCreator.Name;
                LiveValues = new LiveMqttValuesCollection(this._deviceCreator.GetLiveValues(busNames), Repo);
            });
        }

        /// <summary>
        /// Selected IDs load synchronously before the collections are built.
        /// </summary>
        public virtual Task MakeSelectedValues()
        {
            SelectedControl.LoadSelectedIDs();
            // ContinueWith runs even when MakeCollections faults, so the control's current
            // collections are copied over in that case too.
            return SelectedControl.MakeCollections().ContinueWith(t =>
            {
                GraphValues = SelectedControl.GraphValues;
                TableValues = SelectedControl.TableValues;
            });
        }

        #endregion

        #region SelectedProperty

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        #endregion

        #region QueryProperty

        public event Action<DeviceState> DeviceStateChanged;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        private bool _isExpanded = true;
        private string _name;
        private DeviceState _deviceState;
        private MeasurementDate _measurementDate;
        private BaseSelectedControl _selectedControl;
        private LiveMqttValuesCollection _liveValues;
        private SelectedValues _graphValues;
        private SelectedValues _tableValues;
        private bool _isSelected;

        public virtual event Action<IMeasurementContainer> LoadingFinished;
        protected abstract string GetInitGraphToken();

        public virtual bool IsBusy
        {
            get { return _busy; }
            set { Set(ref _busy, value); }
        }
        private bool _busy;
        #endregion


        #region BlobData
        /// <summary>
        /// Serializes the creator's MqttDevice as a Root object to JSON, then encodes the text as
        /// UTF-8 bytes.
        /// </summary>
        public override byte[] GetBlobData()
        {
            using (StringWriter sw = new StringWriter())
            {
                JsonSerializer.CreateDefault().Serialize(sw, _deviceCreator.MqttDevice, typeof(Root));
                return System.Text.Encoding.UTF8.GetBytes(sw.ToString());
            }
        }
        #endregion


        #region IMeasurement_Request

        /// <summary>
        /// Fixed type ID that BlobContainer uses for this kind of blob.
        /// </summary>
        protected override int GetTypeID()
        {
            return 403;
        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook. Subclasses override it to release their own resources when disposing is
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
