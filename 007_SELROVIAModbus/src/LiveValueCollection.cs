/*
 * Holds the live Modbus values and rebuilds their history from stored blobs of type 205.
 * LoadFromRepo fetches the blobs for a reference ID and decodes them on a background task into one
 * list of dated points per record index. A continuation then hands list i to the i-th value.
 * IsLoading turns true when a load begins and false in SendUpdate, which also broadcasts an update
 * message. CancelLoading cancels the token shared by the whole task chain.
 */
using CommandCommunication.Model;
using DatabaseClasses;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models.Values;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tools.Helper;

namespace SELROVIA.Modbus
{
    public class LiveValueCollection : ModbusValueCollection
    {
        /// <summary>
        /// Replaced at the start of each load that finds blobs, so CancelLoading cancels only the
        /// current load.
        /// </summary>
        private CancellationTokenSource _source = new CancellationTokenSource();
        public Action OnIsLoadingChanged;
        public event Action<bool> LoadingChanged;
        public LiveValueCollection(IEnumerable<IModbusValue> values, IBlobRepository repo)
            :base(values, repo)
        {

        }
        
        /// <summary>
        /// Starts true, so a collection counts as loading until the first SendUpdate.
        /// </summary>
        private bool _isLoading = true;

        protected override int GetTypeID()
        {
            // The type ID under which these blobs are stored and queried in the repository.
            return 205;
        }

        public void CancelLoading()
        {
            if (_source != null)
            {
                _source?.Cancel();
            }
        }

        public bool IsLoaded { get; private set; }
        public bool IsLoading {
            get => _isLoading;
            // Both notifications fire only when the value actually changes.
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnIsLoadingChanged?.Invoke();
                    LoadingChanged?.Invoke(_isLoading);
                }
            }
        }

        /// <summary>
        /// Returns true when blobs exist and a background load was started. Decoding finishes after
        /// this method returns, and SendUpdate marks the end. Returns false when there are no
        /// blobs, after SendUpdate has already cleared IsLoading.
        /// </summary>
        public override bool LoadFromRepo(int refID = 0)
        {
            IsLoaded = false;
            IsLoading = true;

            var blobs = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID);

            if (blobs != null && blobs.Any())
            {
                _source = new CancellationTokenSource();
                var token = _source.Token;
                try
                {
                    Task.Run(() =>
                          {
                              token.ThrowIfCancellationRequested();
                              if (Thread.CurrentThread.Name == null)
                                  Thread.CurrentThread.Name = "modbus";

                              // Each record is 12 bytes: a 4-byte float value followed by an
                              // 8-byte tick count for its date. For example, a 36-byte blob holds
                              // records at offsets 0, 12 and 24.
                              var rangeLength = 12;
                              // The row count comes from the longest blob, so that blob fills
                              // every row. Trailing bytes short of a full record are dropped by
                              // the integer division.
                              var rows = blobs.Max(b => b.Data.Length) / rangeLength;
                              // Rows start as null, and SetDateValue creates each list the first
                              // time it is needed.
                              var dateValuesCollection = new List<List<DateValue>>(new List<DateValue>[rows]);

                              foreach (var blob in blobs)
                              {
                                  if (token.IsCancellationRequested)
                                  {
                                      token.ThrowIfCancellationRequested();
                                  }
                                  // Each record index writes only to its own row, and blobs are
                                  // processed one after another. No row is appended from two
                                  // threads at once, and each row keeps blob order.
                                  Parallel.For(0, blob.Data.Length / rangeLength, index =>
                                      {
                                          var i = index * rangeLength;
                                          double value = BitConverter.ToSingle(blob.Data, i);
                                          var date2 = new DateTime(BitConverter.ToInt64(blob.Data, i + 4));
                                          var d = new DateValue
                                          {
                                              Date = date2,
                                              Value = value.ToDoubleOrNan()
                                          };
                                          SetDateValue(ref dateValuesCollection, d, index, ref token);
                                      });
                              }

                              return dateValuesCollection;

                          }, token)
                        .ContinueWith(t =>
                          {
                              token.ThrowIfCancellationRequested();

                              var dateValuesCollection = t.Result;

                              if (dateValuesCollection != null)
                              {
                                  // The value's position in the collection selects its row. Only
                                  // FloatModbusValue and Int16ModbusValue receive points, and
                                  // values past the row count receive none.
                                  Parallel.ForEach(this, (IModbusValue col, ParallelLoopState loop, long index) =>
                                      {
                                          if (token.IsCancellationRequested)
                                          {
                                              dateValuesCollection = null;
                                              token.ThrowIfCancellationRequested();
                                          }
                                          else
                                          {
                                              if (index < dateValuesCollection.Count)
                                              {
                                                  if (col is FloatModbusValue floatColumn)
                                                      floatColumn.InsertValues(dateValuesCollection[(int)index].ToList());
                                                  else if (col is Int16ModbusValue int16Column)
                                                      int16Column.InsertValues(dateValuesCollection[(int)index].ToList());
                                              }
                                          }
                                      });

                                  // Set only after every value has received its points.
                                  IsLoaded = true;
                                  SendUpdate();
                              }
                          }, token)
                        .ContinueWith(f =>
                          {
                              // A failed or cancelled load also ends IsLoading.
                              f.Exception?.Handle(e => true);
                              // Reached only when an earlier stage faulted or was cancelled. Its
                              // exception is marked handled so the load does not rethrow it.
                              IsLoaded = false;
                              SendUpdate();
                          }, TaskContinuationOptions.NotOnRanToCompletion);
                }
                catch (Exception)
                {
                    // Covers only errors thrown while setting up the task chain. Errors inside the
                    // tasks go to the last continuation.
                    IsLoaded = false;
                    SendUpdate();
                }
                return true;
            }
            else
            {
                SendUpdate();
                return false;
            }
        }

        /// <summary>
        /// Ignores indexes past the row count. On cancellation it nulls the shared list through the
        /// ref and throws. Later calls then find Count null, the comparison is false, and they
        /// skip.
        /// </summary>
        void SetDateValue(ref List<List<DateValue>> dateValuesCollection, DateValue dateValue, int index, ref CancellationToken token)
        {
            if (index < dateValuesCollection?.Count)
            {
                if (token.IsCancellationRequested)
                {
                    dateValuesCollection = null;
                    token.ThrowIfCancellationRequested();
                }
                else
                {
                    if (dateValuesCollection[index] == null)
                        dateValuesCollection[index] = new List<DateValue>();

                    dateValuesCollection[index].Add(dateValue);
                }
            }
        }

        public void ResetAllBlobs()
        {
            foreach (var value in this)
                value.ResetBlob();
        }

        /// <summary>
        /// Delegates to the base collection's Reset.
        /// </summary>
        public void ResetAllValues() => Reset();

        /// <summary>
        /// Every path of LoadFromRepo ends here, so IsLoading always returns to false.
        /// </summary>
        public void SendUpdate()
        {
            IsLoading = false;
            Messenger.Default.Send("Update", "ModbusValues");
        }
    }

}
