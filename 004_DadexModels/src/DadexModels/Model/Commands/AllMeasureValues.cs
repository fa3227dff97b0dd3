/*
 * Keeps one MeasurementValueModel per written measurement ID and feeds it from live device reads
 * and from stored history. OnWrittenIDsChanged rebuilds Collection from a DirectoryWriter's IDs
 * and sizes the read, and OnBlobSuccess then writes each received float into the item at the same
 * position. GetBlobData concatenates every item's data in Collection order for saving.
 * LoadFromRepo reads those blobs back on a background task, cuts each blob into DataSize slots and
 * hands slot i to item i, so Collection order must match the order used when saving.
 */
using CommandCommunication.Model;
using DadexModels.Model.UnitConvertionModels;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DadexModels.Model.Commands
{
    public class AllMeasureValues : DadexDataModel
    {
        /// <summary>
        /// The device info model is kept by reference and read later for the serial and country
        /// used to load unit and measure resources.
        /// </summary>
        public AllMeasureValues(IBlobRepository repo,
                                DeviceInfoModel deviceInfo)
            : base(CommandState.Read, Address.MeasureValues, 2, repo)
        {
            _deviceInfo = deviceInfo;
        }

        public ObservableCollection<MeasurementValueModel> Collection
        {
            // Creates the collection on first read without raising a change notification; only the
            // setter notifies.
            get
            {
                return this._collection ?? (this._collection = new ObservableCollection<MeasurementValueModel>());
            }
            set
            {
                Set(ref _collection, value);
            }
        }

        /// <summary>
        /// Write-only: a new value is pushed to every item in parallel, and setting the same value
        /// again does nothing.
        /// </summary>
        public int O2Ref
        {
            set
            {
                if (_o2Ref != value)
                {
                    _o2Ref = value;
                    Parallel.ForEach(Collection, col => col.UpdateO2x(_o2Ref));
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            // LoadingChanged fires only when Set reports a real change, so repeated true or false
            // assignments stay silent.
            private set
            {
                if (Set(ref _isLoading, value))
                {
                    LoadingChanged?.Invoke(_isLoading);
                }
            }
        }

        protected override int GetTypeID()
        {
            return 3;
        }
        /// <summary>
        /// Only the source from the most recent LoadFromRepo call is cancelled, because each load
        /// replaces _source.
        /// </summary>
        public void CancelLoading()
        {
            if (_source != null)
            {
                _source?.Cancel();
            }
        }

        /// <summary>
        /// Returns true as soon as the background task is started, not when loading succeeds. The
        /// real outcome arrives later through LoadingFinished (this on success, null on no data,
        /// error or cancellation), followed by SendUpdate, which clears IsLoading.
        /// </summary>
        public override bool LoadFromRepo(int refID = 0, bool silent = false)
        {
            IsLoading = true;
            try
            {
                // A fresh token source per load, so CancelLoading affects only this run.
                _source = new CancellationTokenSource();
                var token = _source.Token;
                Task.Run(() =>
                {
                    try
                    {
                        var b = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID, silent);
                        // Checking for an empty result first also keeps Max in
                        // GetDateValueCollection from running over an empty sequence.
                        if (!b.Any())
                        {
                            LoadingFinished?.Invoke(null);
                            this.SendUpdate();
                            return false;
                        }
                        if (Thread.CurrentThread.Name == null)
                            Thread.CurrentThread.Name = "dadex";
                        // Cancellation raised here or inside the parsing loops lands in the catch
                        // below and is reported like any failure.
                        token.ThrowIfCancellationRequested();
                        this.SetMeasureValues(this.GetDateValueCollection(b, token), token);
                        LoadingFinished?.Invoke(this);
                        this.SendUpdate();
                        return true;
                    }
                    catch (Exception)
                    {
                        LoadingFinished?.Invoke(null);
                        this.SendUpdate();
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                LoadingFinished?.Invoke(null);
                this.SendUpdate();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Slot i of the parsed data goes to item i of Collection, using the loop's element index.
        /// Items past the last slot receive nothing. Each item gets its own list copy, so items
        /// never share a list.
        /// </summary>
        private void SetMeasureValues(List<List<DateValue>> dateValuesCollection, CancellationToken token)
        {
            Parallel.ForEach(Collection, (col, loop, index) =>
              {
                  if (token.IsCancellationRequested)
                  {
                      // Nulling the shared reference makes the other parallel iterations fail as
                      // well, so the loop stops quickly.
                      dateValuesCollection = null;
                      token.ThrowIfCancellationRequested();
                  }

                  if (index < dateValuesCollection.Count)
                  {
                      col.InsertValues((new List<DateValue>(dateValuesCollection[(int)index])).ToList());
                  }
              });
            
        }

        /// <summary>
        /// Splits every blob into fixed DataSize chunks and gathers chunk i from all blobs into
        /// list i. The outer list is sized from the longest blob; for example, blobs of 3 and 2
        /// chunks give 3 lists, where lists 0 and 1 hold two values and list 2 holds one. Blobs are
        /// handled one after another, so each list keeps blob order.
        /// </summary>
        private List<List<DateValue>> GetDateValueCollection(IEnumerable<DBBlobModel> blobs, CancellationToken token)
        {
            int rangeLength = DateDoubleValue.DataSize;
            int count = blobs.Max(b => b.Data.Length) / rangeLength;
            List<List<DateValue>> dateValuesCollection = new List<List<DateValue>>(new List<DateValue>[count]);

            foreach (DBBlobModel blob in blobs)
            {
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                Parallel.For(0, blob.Data.Length / rangeLength, (index) =>
                {
                    if (token.IsCancellationRequested)
                    {
                        dateValuesCollection = null;
                        token.ThrowIfCancellationRequested();
                    }

                    // The null-conditional check lets iterations that start after cancellation
                    // skip without touching the list.
                    if (index < dateValuesCollection?.Count)
                    {
                        // Creating a slot and adding to its list both happen under one lock,
                        // because the parallel iterations share the outer list.
                        lock (_locker)
                        {
                            if (dateValuesCollection[index] == null)
                            {
                                dateValuesCollection[index] = new List<DateValue>();
                            }
                            dateValuesCollection[index].Add(new DateDoubleValue(blob.Data, index * rangeLength));
                        }
                    }
                });
            }

            return dateValuesCollection;
        }

        /// <summary>
        /// Ends a load: IsLoading goes false and a "Update" string message is broadcast through the
        /// MvvmLight messenger with the token "Values".
        /// </summary>
        internal void SendUpdate()
        {
            IsLoading = false;
            Messenger.Default.Send(
                  "Update",
                  "Values");
        }

        /// <summary>
        /// BlobModel is cleared before the base save and before the base blob build below.
        /// </summary>
        public override bool SaveToRepo(bool silent, int refID = 0)
        {
            this.BlobModel = null;
            return base.SaveToRepo(silent, refID);
        }

        public override DBBlobModel GetBlobModel(int refID = 0)
        {
            this.BlobModel = null;
            return base.GetBlobModel(refID);
        }

        public override byte[] GetBlobData()
        {
            // Blob layout is each item's bytes in Collection order; GetDateValueCollection reads
            // that layout back by chunk index.
            return Collection.SelectMany(item => item.GetDataForBlob()).ToArray();
        }

        public override void ResetBlob()
        {
            base.ResetBlob();
            Parallel.ForEach(Collection, item => item.Reset());
        }

        /// <summary>
        /// Chooses the value model subclass from the unit ID. For any other unit, the ID may first
        /// be adjusted by CheckLeakrateDecimal. A plain model is then built to ask IsO2RefValue,
        /// and if it answers true a new O2XValueModel replaces it.
        /// </summary>
        public static MeasurementValueModel GetValueModel(ClientModels.Interfaces.IClientRepository repo,
                                                          MeasurementID32 measurementId, XmlResourceLoader<UnitData> unitLoader,
                                                          XmlResourceLoader<MeasureData> measureLoader, int unitID)
        {
            switch (unitID)
            {
                case (int)UnitValues.Masse_Energie:
                    return new MassEnergyValuesModel(repo, measurementId, unitLoader, measureLoader);

                case (int)UnitValues.Druck_da_pa:
                    return new DrafthPaValuesModel(repo, measurementId, unitLoader, measureLoader);

                case (int)UnitValues.Druck_da_mbar:
                    return new DraftmBarValuesModel(repo, measurementId, unitLoader, measureLoader);

                case (int)UnitValues.Abbranddauer:
                    return new SavedDraftValuesModel(repo, measurementId, unitLoader, measureLoader);

                case (int)UnitValues.Temperatur_da:
                    return new TemperatureValuesModel(repo, measurementId, unitLoader, measureLoader);

                case (int)UnitValues.Sekunde:
                    return new TimeConverterModel(repo, measurementId, unitLoader, measureLoader);

                default:
                    measurementId = CheckLeakrateDecimal(measurementId); 
                    var model = new MeasurementValueModel(repo, measurementId, unitLoader, measureLoader);
                    if (model.IsO2RefValue())
                    {
                        return new O2XValueModel(repo, measurementId, unitLoader, measureLoader);
                    }
                    
                    return model;
            }
        }

        /// <summary>
        /// For measurement ID 358 with zero decimal places, returns a new ID whose Data has 2u
        /// &lt;&lt; 24 ORed in. Any other ID comes back unchanged.
        /// </summary>
        private static MeasurementID32 CheckLeakrateDecimal(MeasurementID32 measurementId)
        {
            if (measurementId.MeasurementID ==358 && measurementId.DecimalPlaces == 0)
            {
                return new MeasurementID32()
                {
                    Data = measurementId.Data | (2u << (3 * 8))
                };
            }
            else
            {
                return measurementId;
            }
        }

        /// <summary>
        /// Runs on a pool thread holding a lock on this instance, so it is serialised with
        /// UpdateAvgPoints. It loads resources for the current device and reapplies names and units
        /// to every item in parallel.
        /// </summary>
        public Task UpdateNamesAndUnits()
        {
            return Task.Run(() =>
            {
                lock (this)
                {
                    var i = this._deviceInfo.DeviceInfo;
                    XmlResourceModel xmlRes = XmlRessourceFactory.Instance.GetResourceModelForDevice(i.MIN.Serial, $"{i.Country}");
                    Parallel.ForEach(Collection, (item) =>
                    {
                        item.SetNameAndUnitWith(xmlRes.UnitLoader, xmlRes.MeasureLoader);
                    });
                }
            });
        }

        public Task UpdateAvgPoints()
        {
            return Task.Run(() =>
            {
                lock (this)
                {

                    Parallel.ForEach(Collection, (item) =>
                    {
                        // Each item is reset with a copy of its own ValueList, so the reset does
                        // not read from the list it is replacing.
                        item.ResetValues(new List<DateValue>(item?.ValueList));
                    });
                }
            });
        }

        public Task UpdateFormatedNames()
        {
            return Task.Run(()
                => Parallel.ForEach(Collection, (item) =>
                {
                    item.MakeFormatedValue();
                })
            );
        }

        public void OnMeasureInfoChanged(MeasureInfo32 measureInfo)
        {
            // When the measure program is 7, the O2 reference is left unchanged.
            if (measureInfo.MeasureProgram != 7)
            {
                this.O2Ref = measureInfo.O2Ref;
            }
        }

        public void OnWrittenIDsChanged(DirectoryWriter directoryWriter)
        {
            var i = this._deviceInfo.DeviceInfo;
            XmlResourceModel xmlRes = XmlRessourceFactory.Instance.GetResourceModelForDevice(i.MIN.Serial, $"{i.Country}");
            // Grouping by the ID itself and taking each key removes duplicate IDs and keeps the
            // order in which each first appears; the Any filter is always true for a group.
            var idsForCollection = directoryWriter.IDsToWrite.ToList().GroupBy(x => x)
                .Where(group => group.Any())
                .Select(group => group.Key);

            // Replacing the whole collection raises a change notification; this new order is the
            // one later reads and saved blobs follow.
            Collection = new ObservableCollection<MeasurementValueModel>(
                idsForCollection.ToList().Select(id => GetValueModel((ClientModels.Interfaces.IClientRepository)base.Repo, id, xmlRes.UnitLoader, xmlRes.MeasureLoader, (int)id.UnitID)));

            // Each value is a 4-byte float, so two 16-bit registers per item; for example, 5 IDs
            // give a length of 10.
            this.ModbusLength = this.ToReceiveLength = this.Collection.Count * 2;
        }

        //! <summary>
        //!     Message Event Handling for denouncing changing MeasurementIDs / sends an Invokation if MeasurementIDs are received
        //! </summary>
        //! <param name="directoryWriter">Writer holding the written MeasurementIDs</param>
        public void OnWrittenIDsChangedWithInvoke(DirectoryWriter directoryWriter)
        {
            // Rebuilds the collection first so the read that follows already has the new length.
            OnWrittenIDsChanged(directoryWriter);
            this.SendCommandInvoke();
        }

        //! <summary>
        //!     Message Event Handling: after polling data, updates the measurement values accordingly
        //! </summary>
        //! <param name="response">Message content as Byte Stream</param>
        public override void OnBlobSuccess(List<byte> response)
        {
            // Any trailing bytes that do not fill a whole float are ignored. Values map to items
            // by position, and only the shorter of the two counts is updated.
            var measureValues = new float[response.Count / 4];
            Parallel.For(0, measureValues.Length, (index) =>
            {
                measureValues[index] = BitConverter.ToSingle(response.ToArray(), index * 4);
            });

            var count = Math.Min(measureValues.Length, this.Collection?.Count ?? 0);
            Parallel.For(0, count, (index) =>
            {
                // All items in one response share the timestamp of the moment each update runs,
                // not the device time.
                this.Collection[index].UpdateValue(measureValues[index], DateTime.Now);
            });

            MeasureValuesChanged?.Invoke(this);
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            AllMeasureValues a = (AllMeasureValues)clone;

            // The clone gets its own device info copy and a new collection, but the collection
            // holds the same item objects as the original.
            a._deviceInfo = this._deviceInfo.Clone() as DeviceInfoModel;
            a.Collection = new ObservableCollection<MeasurementValueModel>(this.Collection);
        }

        #region Fields
        private readonly object _locker = new object();
        private CancellationTokenSource _source;

        protected DeviceInfoModel _deviceInfo;
        private ObservableCollection<MeasurementValueModel> _collection;
        private int _o2Ref;
        private bool _isLoading;
        #endregion

        public event Action<AllMeasureValues> MeasureValuesChanged;
        public event Action<bool> LoadingChanged;
        public event Action<AllMeasureValues> LoadingFinished;
    }
}
