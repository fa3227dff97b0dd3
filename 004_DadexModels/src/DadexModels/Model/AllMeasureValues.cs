/*
 * Holds the live and stored measurement values of a device as one MeasurementValueModel per
 * measurement ID, along with small command models that query counts from the device. After a
 * DirectoryWriter reports which IDs the device accepted, OnWrittenIDsChanged builds one item per
 * distinct ID. It also sizes the read so that each 4-byte float in a response lands on the item at
 * the same position. Saving concatenates each item's blob data in collection order. LoadFromRepo
 * reads the stored records back by position on background tasks and signals the end through
 * SendUpdate. The count commands each decode a 32-bit integer from the first four bytes of the
 * reply.
 */
using ClientModels;
using CommandCommunication;
using CommandCommunication.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tools.Helper;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using DadexModels.Model.UnitConvertionModels;

namespace DadexModels.Model
{
    public class AllMeasureValues : DadexDataModel
    {
        /// <summary>
        /// Raised after every successful read, once the values have been pushed into the items,
        /// including when the collection is empty.
        /// </summary>
        public event Action<AllMeasureValues> MeasureValuesChanged;

        /// <summary>
        /// Read each time the XML resources are looked up, so the most recently received device
        /// serial and country choose the unit and measure loaders.
        /// </summary>
        protected DeviceInfoModel DeviceInfo { get; set; }

        private int _o2Ref;
        /// <summary>
        /// Write-only; a new value is pushed to every item through UpdateO2x in parallel, while
        /// writing the current value again does nothing.
        /// </summary>
        public int O2Ref
        {
            set
            {
                if(_o2Ref != value)
                {
                    _o2Ref = value;
                    Parallel.ForEach(Collection, col => { col.UpdateO2x(_o2Ref); });
                }
            }
        }

        /// <summary>
        /// Takes the O2 reference from the measure info unless the program is the flow rate one, in
        /// which case the previous reference stays in force.
        /// </summary>
        public void OnMeasureInfoChanged(MeasureInfo32 measureInfo)
        {
            if (measureInfo.MeasureProgram != (int)MeasureType.Flowrate)
                O2Ref = measureInfo.O2Ref;
        }

        /// <summary>
        /// The base read targets the measure values address with an initial length of 2;
        /// OnWrittenIDsChanged replaces both lengths once the IDs are known.
        /// </summary>
        public AllMeasureValues(IBlobRepository repo, DeviceInfoModel deviceInfo) : base(CommandState.Read, Address.MeasureValues, 2, repo)
        {
            DeviceInfo = deviceInfo;
        }

        /// <summary>
        /// Replaces the whole collection rather than updating it, so existing items and their value
        /// history are dropped.
        /// </summary>
        public void OnWrittenIDsChanged(DirectoryWriter directoryWriter)
        {
            var deviceInfo = DeviceInfo.DeviceInfo;
            var xmlRes = XmlRessourceFactory.Instance.GetResourceModelForDevice(deviceInfo.MIN.Serial, deviceInfo.Country.ToString());
            Collection = new ObservableCollection<MeasurementValueModel>();
            // Grouping by the ID and taking each key keeps one item per distinct ID in first-seen
            // order; for example, IDs A, B, A give items A, B.
            directoryWriter.IDsToWrite.ToList().GroupBy(x => x).Where(group => group.Count() > 0).Select(group => group.Key).ToList().ForEach(id =>
            {
                // The unit ID carried inside the measurement ID picks the item subclass in
                // GetValueModel.
                Collection.Add(
                    GetValueModel((IClientRepository)Repo, id, xmlRes.UnitLoader, xmlRes.MeasureLoader, (int)id.UnitID));
            });
            // Each value arrives as a 4-byte float, that is two 16-bit registers, so 5 items
            // request 10 registers; OnBlobSuccess then maps float n to item n.
            ModbusLength = ToReceiveLength = Collection.Count * 2;
        }

        private bool _isLoading;
        private CancellationTokenSource _source;

        /// <summary>
        /// Re-resolves the XML resources for the current device and re-applies names and units to
        /// every item on a worker thread; the lock on this instance keeps it from overlapping
        /// UpdateAvgPoints.
        /// </summary>
        public Task UpdateNamesAndUnits()
        {
            return Task.Run(() =>
            {
                lock (this)
                {
                    var deviceInfo = DeviceInfo.DeviceInfo;
                    var xmlRes = XmlRessourceFactory.Instance.GetResourceModelForDevice(deviceInfo.MIN.Serial, deviceInfo.Country.ToString());
                    Parallel.ForEach(Collection, item => item.SetNameAndUnitWith(xmlRes.UnitLoader, xmlRes.MeasureLoader));
                }
            });
        }

        /// <summary>
        /// Passes each item a copy of its own ValueList to ResetValues, under the same lock as
        /// UpdateNamesAndUnits.
        /// </summary>
        public Task UpdateAvgPoints()
        {
            return Task.Run(() =>
            {
                lock (this)
                {
                    Parallel.ForEach(Collection, item => item.ResetValues(new List<DateValue>(item?.ValueList)));
                }
            });
        }

        /// <summary>
        /// Unlike the two methods above it takes no lock, so it can run while either of them holds
        /// it.
        /// </summary>
        public Task UpdateFormatedNames()
        {
            return Task.Run(() =>
            {
                return Parallel.ForEach(Collection, item => item.MakeFormatedValue());
            });
        }
        /// <summary>
        /// Rebuilds the collection first so the read command sent next already carries the new
        /// register count.
        /// </summary>
        public void OnWrittenIDsChangedWithInvoke(DirectoryWriter directoryWriter)
        {
            OnWrittenIDsChanged(directoryWriter);
            InvokeStartSend();
        }
        public override void OnBlobSuccess(List<byte> response)
        {
            // Each value occupies 4 bytes; trailing bytes that do not fill a whole value are
            // ignored, so a 10-byte reply gives 2 values.
            int rangeLength = 4;
            var count = response.Count / rangeLength;
            var measureValues = new float[count];

            Parallel.For(0, measureValues.Count(), (index) =>
            {
                var i = index * rangeLength;
                var x = BitConverter.ToSingle(response.ToArray(), i);
                measureValues[index] = x;
            });

            var date = DateTime.Now;
            // Only as many values as there are items are applied; surplus values or surplus items
            // are left untouched, and all items share one timestamp for this read.
            Parallel.For(0, Math.Min(measureValues.Length, Collection?.Count ?? 0), (index) =>
            {
                Collection[index].UpdateValue(measureValues[index], date);
            });

            MeasureValuesChanged?.Invoke(this);
        }

        /// <summary>
        /// Type ID under which these values are saved and which LoadFromRepo queries.
        /// </summary>
        protected override int GetTypeID()
        {
            return 3;
        }


        public override bool SaveToRepo(bool silent, int refID = 0)
        {
            BlobModel = null;
            return base.SaveToRepo(silent, refID);
        }

        public override DBBlobModel GetBlobModel(int refID = 0)
        {
            BlobModel = null;
            return base.GetBlobModel(refID);
        }

        /// <summary>
        /// Item blobs are appended in collection order; LoadFromRepo reads each blob back as
        /// 16-byte records, record n going to item n.
        /// </summary>
        public override byte[] GetBlobData()
        {
            var blobData = new List<byte>();

            Collection.ToList().ForEach(vm =>
            {
                blobData.AddRange(vm.GetDataForBlob());
            });

            return blobData.ToArray();
        }

        public ObservableCollection<MeasurementValueModel> Collection
        {
            get
            {
                // Created lazily, so readers never see null even before OnWrittenIDsChanged runs;
                // this assignment bypasses Set, so it raises no change notification.
                return _collection = _collection ?? new ObservableCollection<MeasurementValueModel>();
            }
            set
            {
                Set(ref _collection, value, nameof(Collection));
            }
        }

        /// <summary>
        /// Cancels only a load started by LoadFromRepo; before the first load there is no token
        /// source and nothing happens.
        /// </summary>
        public void CancelLoading() {
            if (_source != null)
                _source?.Cancel();
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            private set
            {
                // OnLoadingChanged fires only when Set reports an actual change, so setting the
                // same state twice notifies once.
                if (Set(ref _isLoading, value, nameof(IsLoading))) {
                    OnLoadingChanged?.Invoke();
                }
            }
        }

        public Action OnLoadingChanged { get; internal set; }

        /// <summary>
        /// Returns false, after clearing IsLoading, when no stored blob matches the type ID and
        /// refID; otherwise it returns true at once while parsing and inserting run in the
        /// background, and IsLoading turns false in SendUpdate when they finish, fault or are
        /// cancelled.
        /// </summary>
        public override bool LoadFromRepo(int refID = 0, bool silent = false)
        {
            IsLoading = true;
            try
            {
                var blobs = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID, silent);
                if(blobs?.Count() == 0) {
                    SendUpdate();
                    return false;
                }
                // A fresh source per load lets CancelLoading stop this load; the token is checked
                // inside both the parsing loop and the insertion loop.
                _source = new CancellationTokenSource();
                CancellationToken token = _source.Token;
                
                Task.Factory.StartNew(() =>
                {
                    // Each stored record is 16 bytes: an 8-byte double value followed by an 8-byte
                    // Int64 tick count for its timestamp.
                    int rangeLength = 16;
                    // One slot per item position, sized by the longest blob; blobs of 32 and 48
                    // bytes give 3 slots, slots 0 and 1 getting a value from each blob and slot 2
                    // only from the second.
                    var count = blobs.Max(b => b.Data.Length) / rangeLength;
                    var dateValuesCollection = new List<List<DateValue>>(new List<DateValue>[count]);
                    foreach (var blob in blobs)
                    {
                        Parallel.For(0, blob.Data.Length / rangeLength, index =>
                        {
                            var i = index * rangeLength;
                            var x = BitConverter.ToDouble(blob.Data, i);
                            var t = BitConverter.ToInt64(blob.Data, i + 8);
                            var date = new DateTime(t);

                            if (index < dateValuesCollection?.Count)
                            {
                                if (token.IsCancellationRequested)
                                {
                                    dateValuesCollection = null;
                                    token.ThrowIfCancellationRequested();
                                }

                                if (dateValuesCollection[index] == null)
                                    dateValuesCollection[index] = new List<DateValue>();
                                dateValuesCollection[index].Add(new DateValue() { Date = date, Value = x.ToDoubleOrNan() });
                            }
                        });
                    }
                    return dateValuesCollection;
                }, token, TaskCreationOptions.LongRunning, TaskScheduler.Default).ContinueWith((t) =>
                {
                    try
                    {
                    // A cancelled or faulted parse yields no result, so nothing is inserted, but
                    // the finally block still ends the loading state.
                    var dateValuesCollection = t.Status == TaskStatus.RanToCompletion ? t.Result : null;
                    if (dateValuesCollection != null)
                        Parallel.ForEach(Collection, (col, loop, index) =>
                        {
                            if (token.IsCancellationRequested)
                            {
                                dateValuesCollection = null;
                                token.ThrowIfCancellationRequested();
                            }
                            // Parallel.ForEach supplies each item's position as index, so item n
                            // receives slot n, and items beyond the slot count receive nothing.
                            if (index < dateValuesCollection.Count)
                                col.InsertValues((new List<DateValue>(dateValuesCollection[(int)index])).ToList());
                        });
                    }
                    finally
                    {
                        SendUpdate();
                    }
                }, CancellationToken.None, TaskContinuationOptions.LongRunning, TaskScheduler.Default);
            }
            catch (Exception ex)
            {
                // An exception while starting the load still clears IsLoading and sends the update
                // message, and the method then returns true.
                SendUpdate();
            }

            return true;
        }

        #region private
        private ObservableCollection<MeasurementValueModel> _collection;

        /// <summary>
        /// Clears IsLoading and broadcasts the string "Update" under the token "Values" through the
        /// default MvvmLight messenger.
        /// </summary>
        internal void SendUpdate()
        {
            IsLoading = false;
            Messenger.Default.Send("Update", "Values");
        }

        /// <summary>
        /// Clears the base blob state first, then every item's values.
        /// </summary>
        public override void ResetBlob()
        {
            base.ResetBlob();
            Parallel.ForEach(Collection, (item) => item.Reset());
        }

        /// <summary>
        /// create a specific value model for each measurement value
        /// </summary>
        public static MeasurementValueModel GetValueModel(IClientRepository repo, MeasurementID32 measurementId, XmlResourceLoader<UnitData> unitLoader, XmlResourceLoader<MeasureData> measureLoader, int unitID)
        {
            // Known unit IDs map straight to their specialised model; any other unit gets the
            // general model, swapped for an O2X model when it reports itself as an O2 reference
            // value.
            switch (unitID)
            {
                case (int)KnownUnits.MassEnergyFlow:
                    return new MassEnergyValuesModel(repo, measurementId, unitLoader, measureLoader);
                case (int)KnownUnits.DraftPa:
                    return new DrafthPaValuesModel(repo, measurementId, unitLoader, measureLoader);
                case (int)KnownUnits.DraftmBar:
                    return new DraftmBarValuesModel(repo, measurementId, unitLoader, measureLoader);
                case (int)KnownUnits.SavedDraft:
                    return new SavedDraftValuesModel(repo, measurementId, unitLoader, measureLoader, -1);
                case (int)KnownUnits.Temperature:
                    return new TemperatureValuesModel(repo, measurementId, unitLoader, measureLoader);
                case (int)KnownUnits.Time:
                    return new TimeConverterModel(repo, measurementId, unitLoader, measureLoader);
            }

            // Only this general path applies the adjustment; the specialised models above receive
            // the ID unchanged.
            measurementId = CheckLeakrateDecimal(measurementId);

            var model = new MeasurementValueModel(repo, measurementId, unitLoader, measureLoader);

            // The general model is built first only to ask IsO2RefValue, and is discarded when
            // that returns true.
            if (model.IsO2RefValue())
                return new O2XValueModel(repo, measurementId, unitLoader, measureLoader);
            return model;
        }

        /// <summary>
        /// Returns a new ID with bit 25 of Data set when the measurement ID is 358 and it has zero
        /// decimal places; any other ID is returned as is.
        /// </summary>
        private static MeasurementID32 CheckLeakrateDecimal(MeasurementID32 measurementId)
        {
            if (measurementId.MeasurementID == 358 && measurementId.DecimalPlaces == 0)
            {
                return new MeasurementID32{ Data = measurementId.Data | (1u << 25) };
            }
            return measurementId;
        }
        #endregion

        /// <summary>
        /// The clone gets its own copy of the device info but a new collection holding the same
        /// item objects, so changes to an item show in both.
        /// </summary>
        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            var o = (AllMeasureValues)clone;
            o.DeviceInfo = DeviceInfo.Clone() as DeviceInfoModel;
            o.Collection = new ObservableCollection<MeasurementValueModel>(Collection);
        }
    }

    /// <summary>
    /// Base for device commands: each is sent read-write to the command address with a receive
    /// length of 0, and by default its payload is just the 32-bit command code.
    /// </summary>
    public abstract class CommandDadexModel : DadexDataModel
    {
        protected CommandDadexModel(Commands command, int modbusLength, IBlobRepository repo) : base(CommandState.ReadWrite, Address.Commands, modbusLength, 0, repo)
        {
            Command = command;
        }

        protected override IList<byte> GetPayloadBytes()
        {
            return BitConverter.GetBytes((uint)Command);
        }

        /// <summary>
        /// Commands are not persisted; saving or loading them through the repository throws.
        /// </summary>
        public override byte[] GetBlobData()
        {
            throw new NotSupportedException();
        }

        protected override int GetTypeID()
        {
            throw new NotSupportedException();
        }

        protected Commands Command { get; set; }

        /// <summary>
        /// Unlike the base command object, ToReceiveLength is not set here.
        /// </summary>
        protected override ICommandWithActions GetCommand()
        {
            return new Command402WithActions()
            {
                Payload = this.GetPayload(),
                CommandId = (ushort)CommandId,
                OnSuccess = OnBlobSuccess,
                OnError = OnError
            };
        }
    }

    public class CountOfMeasurementsCommand : CommandDadexModel
    {
        public event Action<CountOfMeasurementsCommand> CountOfMeasurementsChanged;

        public CountOfMeasurementsCommand(IBlobRepository repo) : base(Commands.CountOfMeasurements, 2, repo)
        {
        }

        public int CountOfMeasurements { get; set; }

        /// <summary>
        /// Replies shorter than 4 bytes are ignored and raise no event.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 4)
            {
                CountOfMeasurements = BitConverter.ToInt32(response.ToArray(), 0);
                CountOfMeasurementsChanged?.Invoke(this);
            }
        }
    }

    public class CountOfSitesCommand : CommandDadexModel
    {
        public event Action<CountOfSitesCommand> CountOfSitesChanged;

        public CountOfSitesCommand(IBlobRepository repo) : base(Commands.CountOfSites, 2, repo)
        {
        }

        public int CountOfSites { get; set; }

        /// <summary>
        /// Same decoding as CountOfMeasurementsCommand; a short reply leaves CountOfSites
        /// unchanged.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 4)
            {
                CountOfSites = BitConverter.ToInt32(response.ToArray(), 0);
                CountOfSitesChanged?.Invoke(this);
            }
        }
    }
}
