using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using CommandCommunication.Interface;
using CommandCommunication.Command;
using CommandCommunication.SelectedControl;
using System.Collections;
using CommandCommunication.ValueList;
using System.Windows;
using System.Threading.Tasks;
using CommandCommunication.Device;
using Tools.SerialPortCommunication;
using Tools.Collections;
using Tools.Helper;
using DatabaseClasses;
using System.Linq;
using CommandCommunication;
using SELROVIA.Command.Communication.DataLogging;
using CommandCommunication.Message;

namespace SELROVIA.Modbus
{
    public sealed class ModbusMasterCreator
    {
        #region Singelton
        /// <summary>
        /// volatile together with the second null check inside the lock ensures only one instance
        /// is created and that other threads see it fully constructed.
        /// </summary>
        private static volatile ModbusMasterCreator instance;
        private static readonly object syncRoot = new Object();

        private ModbusMasterCreator() { }

        public static ModbusMasterCreator Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ModbusMasterCreator();
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The dictionary is not locked, so the lookup and the add in GetModbusMasterFor are not
        /// atomic across threads.
        /// </summary>
        Dictionary<string, SELROVIAModbusMaster> MasterDict { get; set; } = new Dictionary<string, SELROVIAModbusMaster>();
        #endregion

        #region Private methods
        string GetTCPKeyFor(ModbusConnectionModel connectionModel)
        {
            return $"{connectionModel}";
        }

        /// <summary>
        /// Returns null when creation fails, including when Add throws on a duplicate key. It also
        /// returns null for any connection type other than Serial or TCP.
        /// </summary>
        SELROVIAModbusMaster MakeModbusMasterFor(ModbusConnectionModel connectionModel)
        {
            try
            {
                if (connectionModel.ConnectionType == ModbusConnectionModel.EModbusConnection.Serial)
                {
                    SerialModbusMaster serialMaster = new SerialModbusMaster(connectionModel);

                    MasterDict.Add(connectionModel.ComPort, serialMaster);

                    return serialMaster;
                }
                else if (connectionModel.ConnectionType == ModbusConnectionModel.EModbusConnection.TCP)
                {
                    TCPModbusMaster tcpMaster = new TCPModbusMaster(connectionModel);

                    MasterDict.Add(GetTCPKeyFor(connectionModel), tcpMaster);

                    return tcpMaster;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
        #endregion


        #region Public methods
        public SELROVIAModbusMaster GetModbusMasterFor(ModbusConnectionModel connectionModel)
        {
            // Serial masters are keyed by COM port, so all devices on one port share a master. TCP
            // masters are keyed by the connection model's string form.
            if (connectionModel.ConnectionType == ModbusConnectionModel.EModbusConnection.Serial && connectionModel.ComPort != null && MasterDict.ContainsKey(connectionModel.ComPort))
            {
                return MasterDict[connectionModel.ComPort];
            }
            else if (connectionModel.ConnectionType == ModbusConnectionModel.EModbusConnection.TCP && connectionModel.IPAddress != null && MasterDict.ContainsKey(GetTCPKeyFor(connectionModel)))
            {
                return MasterDict[GetTCPKeyFor(connectionModel)];
            }

            // A null ComPort or IPAddress skips the lookup and goes straight to creating a master.
            return MakeModbusMasterFor(connectionModel);
        }
        #endregion
    }

    public class ModbusSelectedControl : BaseSelectedControl
    {
        public ModbusSelectedControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
        {
        }

        #region Overrides
        protected override List<int> GetDefaultGraphIDs()
        {
            List<int> result = new List<int>();

            foreach (IMeasureValue value in Container.AllValues)
            {
                result.Add(value.ValueID);

                // The check runs after each add, so at most three IDs are returned, or fewer when
                // the container has fewer values.
                if (result.Count > 2)
                {
                    break;
                }
            }

            return result;
        }

        protected override List<int> GetDefaultTableIDs()
        {
            List<int> result = new List<int>();

            foreach (IMeasureValue value in Container.AllValues)
            {
                result.Add(value.ValueID);
            }

            return result;
        }
        #endregion
    }

    public sealed class ModbusTimeSyncer
    {
        #region Singelton
        private static volatile ModbusTimeSyncer instance;
        private static object syncRoot = new Object();

        private ModbusTimeSyncer() { }

        public static ModbusTimeSyncer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ModbusTimeSyncer();
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Time Getters
        DateTime? ActTime { get; set; }

        public void ResetTime()
        {
            ActTime = null;
        }

        /// <summary>
        /// The first call fixes the time, and every later call returns that same value until
        /// ResetTime clears it.
        /// </summary>
        public DateTime GetActTime()
        {
            if (!ActTime.HasValue)
            {
                ActTime = DateTime.Now;
            }

            return ActTime.Value;
        }
        #endregion
    }

    public abstract class ModbusValue<T> : DatabaseClasses.BlobContainer, IModbusValue
    {
        #region Abstracts
        public abstract void ResetValues(List<DateValue> values);
        public abstract void RemoveValuesBefore(DateTime time);
        #endregion

        #region Constructors
        protected string _formatedValueAvg = "---";

        protected ModbusValue(int startAddress, int lenght, string name, string unit, DatabaseClasses.IBlobRepository repo)
        {
            StartAddress = startAddress;
            Length = lenght;
            Name = name;
            Unit = unit;
            Repo = repo;
            Digits = 2;
        }
        #endregion

        #region Properties
        public int StartAddress { get; set; }

        public int Length { get; set; }

        public virtual int ValueID
        {
            get => StartAddress;
            // The ID always follows StartAddress, and assignments are ignored.
            set { }
        }

        public bool IsAddItem => false;

        public bool IsUnitAvailable => Unit != null && Unit.Length > 0;
        #endregion

        #region Notify Property Changed

        private string _name;
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        private string _unit;
        public string Unit
        {
            get => _unit;
            set => Set(ref _unit, value);
        }

        private string _formatedValue;
        public string FormatedValue
        {
            get => _formatedValue;
            set => Set(ref _formatedValue, value);
        }

        private string _formatedDiffValue;

        public string FormatedDiffValue
        {
            get => _formatedDiffValue;
            set => Set(ref _formatedDiffValue, value);
        }

        public virtual string FormatedValueAvg
        {
            get => _formatedValueAvg;
            protected set => Set(ref _formatedValueAvg, value);
        }

        private T _value;
        public T Value
        {
            get => _value;
            set => Set(ref _value, value);
        }
        #endregion

        #region Notify List
        public virtual ObservableCollection<DateValue> ValueList { get; set; }


        public virtual ObservableCollection<DateValue> AverageList { get; set; }


        public IList<DateValue> GetValueList => ValueList;
        public IList<DateValue> GetAverageList => AverageList;
        #endregion

        #region ISelection implementations
        public uint Digits { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Data is accepted only when the register count equals Length exactly. Any other count
        /// returns without changing the value.
        /// </summary>
        public virtual void ReadValueFromList(List<ushort> data)
        {
            if (data.Count != Length)
            {
                return;
            }

            List<byte> bytes = BitConverterHelper.GetBytesFromUShorts(data);

            OnBlobSuccess(bytes);
        }

        #region Reset values
        /// <summary>
        /// NaN marks min and max as unset, which IsMinMaxAvailable checks for.
        /// </summary>
        public virtual void Reset()
        {
            FormatedValue = "---";
            MinValue = double.NaN;
            MaxValue = double.NaN;
        }

        #endregion
        #endregion

        #region ModbusValueProvider methods
        /// <summary>
        /// Each register is two bytes, so a value spanning 2 registers expects 4 bytes of blob
        /// data.
        /// </summary>
        public virtual int GetBlobDataLength() => (Length * 2);
        #endregion

        #region BlobContainer Methods
        public abstract DateTime GetLastDate();

        public abstract DateTime GetFirstDate();

        public abstract string GetFormatedValue(double value);

        public abstract void MakeFormatedValue();


        #endregion

        #region Format
        public virtual string StrFormat => FormatHelper.GetStringFormat(Digits);
        #endregion

        #region need for measureVAlue
        public double MinValue
        {
            get => _minValue;

            set
            {
                if (Set(ref _minValue, value))
                    RaisePropertyChanged("FormatedMinValue");
            }
        }
        public double MaxValue
        {
            get => _maxValue;

            set
            {
                if (Set(ref _maxValue, value))
                    RaisePropertyChanged("FormatedMaxValue");
            }
        }
        private double _minValue, _maxValue;

        public double DiffStartEnd
        {
            get
            {
                // Both ends are rounded to Digits before subtracting, so the difference matches
                // the displayed values. With Digits 2, values 1.006 and 3.004 give 3.00 - 1.01 =
                // 1.99. An empty list gives NaN.
                return ValueList.Count > 0 ? Math.Round(GetValueList.Last().Value, (int)Digits) - Math.Round(GetValueList.First().Value, (int)Digits) : Double.NaN;
            }
        }

        public string FormatedMinValue => string.Format("{0:" + StrFormat + "}", MinValue);
        public string FormatedMaxValue => string.Format("{0:" + StrFormat + "}", MaxValue);
        /// <summary>
        /// Min and max count as available only when both are set and their formatted strings
        /// differ. With Digits 2, a min of 1.001 and a max of 1.004 both show "1.00", so this is
        /// false.
        /// </summary>
        public virtual bool IsMinMaxAvailable => !double.IsNaN(MinValue) && !double.IsNaN(MaxValue) && String.Compare(FormatedMinValue, FormatedMaxValue) != 0;

        /// <summary>
        /// The average is NaN when the list is null or empty, so Average() is never called on an
        /// empty sequence.
        /// </summary>
        public double AvgValue => ValueList?.Count > 0 ? ValueList.Select(vl => vl.Value).Average() : Double.NaN;
        #endregion
    }

    public abstract class ModbusValueCollection : ObservableCollection<IModbusValue>
    {
        #region Properties & Constructor

        protected ModbusValueCollection(IEnumerable<IModbusValue> values, DatabaseClasses.IBlobRepository repo) : base(values)
        {
            Repo = repo;
        }

        public DatabaseClasses.IBlobRepository Repo { get; set; }

        /// <summary>
        /// The response is split in collection order, each value taking GetBlobDataLength() bytes.
        /// With lengths 4, 2 and 4, a 10-byte response gives bytes 0-3, 4-5 and 6-9.
        /// </summary>
        public void OnSuccess(List<byte> response)
        {
            int bufPosition = 0;
            foreach (IModbusValue currentModbusValue in this)
            {
                int adressLength = currentModbusValue.GetBlobDataLength();

                if (bufPosition + adressLength > response.Count)
                {
                    // Stop at the first value whose bytes would run past the response, so a short
                    // response fills the leading values and leaves the rest unchanged.
                    break;
                }

                List<byte> dataForItem = response.GetRange(bufPosition, adressLength);

                currentModbusValue.OnBlobSuccess(dataForItem);

                bufPosition += adressLength;
            }
        }

        public byte[] GetBlobData()
        {
            List<byte> blobData = new List<byte>();

            this.ToList().ForEach(value => blobData.AddRange(value.GetBlobData()));

            return blobData.ToArray();
        }

        protected virtual void ReadFromBlobData()
        {
            if (BlobModel.Data != null)
            {
                OnSuccess(new List<byte>(BlobModel.Data));
            }
        }
        #endregion

        #region DB
        DBBlobModel _blobModel;

        public DBBlobModel BlobModel
        {
            // The model is created on first access, tagged with this collection's type ID.
            get { return _blobModel ?? (_blobModel = new DBBlobModel { TypeId = GetTypeID() }); }
            set
            {
                // Assigning a new non-null model immediately parses its Data into the values.
                // Assigning null only clears the model.
                if (_blobModel != value)
                {
                    _blobModel = value;

                    if (_blobModel != null)
                    {
                        ReadFromBlobData();
                    }
                }
            }
        }

        public virtual bool SaveToRepo(int refID = 0)
        {
            // ReferenceId and Data are set before saving, so the stored blob always holds the
            // current values.
            BlobModel.ReferenceId = refID;
            BlobModel.Data = GetBlobData();
            return Repo.SaveObject(BlobModel, false, true) > 0;
        }

        public virtual bool LoadFromRepo(int refID = 0)
        {
            // Only the first blob for this type and reference is used. When none exists, BlobModel
            // becomes null, and the next access to BlobModel creates a fresh one.
            BlobModel = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID, false)?.FirstOrDefault();

            if (BlobModel == null)
            {
                return false;
            }

            // A blob with a non-positive ID counts as not loaded.
            return BlobModel.ID > 0;
        }

        public virtual void ResetBlob() => BlobModel = null;


        public void Reset()
        {
            foreach (IModbusValue current in this)
            {
                current.Reset();
            }
        }

        protected abstract int GetTypeID();

        /// <summary>
        /// Accessing BlobModel creates a model when none exists, so this never sees a null model.
        /// </summary>
        public bool IsSavedInDB() => BlobModel.IsSavedInDB;
        #endregion
    }

    public class SavedModbusDevice :ModbusDevice
    {
        public static string ModbusSavedValueUpdate = "ModbusSavedValueUpdate";
        public override IMRUDeviceModel Device => null;

        public SavedModbusDevice(ISelectedControlRepository repo, ModbusDate date, bool silent = false) : base(repo)
        {
            MeasurementDate = date;

            LoadFromDataBase(silent);
        }

        /// <summary>
        /// Loading starts inside the chained constructor, before IsLoadingFinished is assigned.
        /// </summary>
        public SavedModbusDevice(ISelectedControlRepository repo, ModbusDate date, bool silent = false, Action<IMeasurementContainer> OnIsLoadingFinished = null) : this(repo, date, silent)
        {
            IsLoadingFinished = OnIsLoadingFinished;
        }

        public SavedModbusDevice(ISelectedControlRepository repo, ModbusDate date, DBBlobModel refblob) : base(repo)
        {
            MeasurementDate = date;
            BlobModel = refblob;
        }

        public void OnIsBusyChanged()
        {
            RaisePropertyChanged("IsBusy");

            // Callers are notified when the busy state changes, and a statistic message is sent
            // with a snapshot of all values.
            IsLoadingFinished?.Invoke(this);

            Messenger.Default.Send(new StatisticMessage(AllValues.ToList()));
        }

        public override bool IsBusy => LiveValues != null && LiveValues.IsLoading;


        public Task UpdateAvgPoints()
        {
            return Task.Run(() =>
            {
                // Locks on this instance so that overlapping calls do not reset the same values at
                // the same time.
                lock (this)
                {
                    // The cast assumes every value is a ModbusValue<float>. Each value gets a copy
                    // of its own list, so ResetValues does not read the list it is replacing.
                    Parallel.ForEach(AllValues, (item) => ((ModbusValue<float>)item).ResetValues(new List<DateValue>(item?.ValueList)));
                }
            });
        }


        public void LoadFromDataBase(bool silent = false)
        {
            // Without a stored blob there is nothing to load, and the device stays empty.
            if (MeasurementDate.BlobModel == null) return;
            LoadFromRepo(MeasurementDate.BlobModel.ID, silent);


        }

        /// <summary>
        /// Because this is async void, an exception from parsing or from building values is not
        /// seen by the caller.
        /// </summary>
        public override async void OnBlobSuccess(List<byte> response)
        {
            if(response != null)
            {
                // The blob is UTF-8 JSON describing the device. JObject.Parse throws when the text
                // is not a valid JSON object.
                string text = new string(Encoding.UTF8.GetChars(response.ToArray()));

                JObject token = JObject.Parse(text);

                DeviceParser = new DeviceJsonParser(token, Repo);

                await MakeModbusValues().ConfigureAwait(true);
            }
        }

        public async void LoadValues()
        {
            if (MeasurementDate.BlobModel == null || DeviceParser == null) return;

            // first try to get Data
            if (!LiveValues.IsLoaded)
            {
                await MakeModbusValues().ConfigureAwait(true);

                // The handler is attached before loading starts so that the end of loading is
                // reported.
                LiveValues.OnIsLoadingChanged = OnIsBusyChanged;
                LiveValues.LoadFromRepo(MeasurementDate.BlobModel.ID);

            }
            else
            {
                LiveValues.SendUpdate();
                OnIsBusyChanged();
            }
        }

        public override void OnLiveValueSuccess(List<byte> response)
        {
            // Saved updates are broadcast only while this device has focus.
            if (HasFocus)
            {
                Messenger.Default.Send(this, ModbusSavedValueUpdate);
            }
        }


        public Task UpdateFormatedNames() => Task.Run(() =>
                                                      {
                                                          Parallel.ForEach(AllValues, (item) => item.MakeFormatedValue());
                                                      });

        protected override string GetInitGraphToken() => InitModbusSavedSelectedValuesGraph;

    }
}
