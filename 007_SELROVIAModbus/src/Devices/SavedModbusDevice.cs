using CommandCommunication.Interface;
using CommandCommunication.Message;
using CommandCommunication.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Models;
using SELROVIA.Modbus.Models.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SELROVIA.Modbus.Devices
{
    public class SavedModbusDevice :BaseSavedModbusDevice
    {
        public Action<IMeasurementContainer> IsLoadingFinished { get; set; }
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

                _deviceParser = new DeviceJsonParser(token, Repo);

                await MakeModbusValues().ConfigureAwait(true);
            }
        }

        public async void LoadValues()
        {
            if (MeasurementDate.BlobModel == null || _deviceParser == null) return;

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

        public override Task OnLiveValueSuccess(List<byte> response)
        {
            // Saved updates are broadcast only while this device has focus.
            if (HasFocus)
            {
                Messenger.Default.Send(this, ModbusSavedValueUpdate);
            }
            return Task.CompletedTask;
        }


        public Task UpdateFormatedNames() => Task.Run(() =>
                                                      {
                                                          Parallel.ForEach(AllValues, (item) => item.MakeFormatedValue());
                                                      });

        protected override string GetInitGraphToken() => InitModbusSavedSelectedValuesGraph;

    }
}
