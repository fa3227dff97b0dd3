/*
 * Base for a Modbus device whose values come from a saved measurement rather than a live
 * connection. OnBlobSuccess decodes a UTF-8 JSON blob into a Types.Root, builds a DeviceJsonParser
 * from it, rebuilds the Modbus values, and then raises BlobChanged. LoadValues needs both a blob
 * model and that parser. On its first load it rebuilds the values and has LiveValues load from the
 * repository, with OnIsBusyChanged reporting IsBusy, LoadingFinished and a StatisticMessage of all
 * values. Live reads are not supported.
 */
using CommandCommunication.Interface;
using CommandCommunication.Message;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SELROVIA.Modbus.Devices
{
    public abstract class BaseSavedModbusDevice : ModbusDevice
    {
        /// <summary>
        /// Token string that identifies this kind of message.
        /// </summary>
        public static string ModbusSavedValueUpdate = "ModbusSavedValueUpdate";
        protected bool _isBusDevice;

        public override event Action<IMeasurementContainer> LoadingFinished;
        public override IMRUDeviceModel Device => null;

        public BaseSavedModbusDevice(ISelectedControlRepository repo) : base(repo)
        {

        }

        public void OnIsBusyChanged(bool isLoading)
        {
            RaisePropertyChanged("IsBusy");
            LoadingFinished?.Invoke(this);
            Messenger.Default.Send(new StatisticMessage(AllValues.ToList()));
        }

        /// <summary>
        /// Reports false while LiveValues is still null.
        /// </summary>
        public override bool IsBusy => LiveValues != null && LiveValues.IsLoading;

        public void LoadFromDataBase(bool silent = false)
        {
            // Returns without loading when no blob model is attached yet.
            if (MeasurementDate.BlobModel == null) return;
            LoadFromRepo(MeasurementDate.BlobModel.ID, silent);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            if (response != null)
            {
                string str = new string(Encoding.UTF8.GetChars(response.ToArray()));


                using (var reader = new StringReader(str))
                {
                    using (JsonTextReader jr = new JsonTextReader(reader))
                    {
                        var serializer = JsonSerializer.CreateDefault();
                        var desData = serializer.Deserialize(jr, typeof(Types.Root));
                        _deviceParser = new DeviceJsonParser((Types.Root)desData, Repo);
                    }

                }

                // ContinueWith without options runs after the build task ends, whether it
                // succeeded or faulted, so BlobChanged is raised in both cases.
                MakeModbusValues(_isBusDevice).ContinueWith(t =>
                {
                    BlobChanged?.Invoke(this);
                });
            }
        }

        public virtual async void LoadValues()
        {
            if (MeasurementDate.BlobModel == null || _deviceParser == null) return;
            if (!LiveValues.IsLoaded)
            {
                await MakeModbusValues(_isBusDevice).ConfigureAwait(true);
                // Removing the handler before adding it keeps a single subscription when
                // LoadValues is called more than once.
                LiveValues.LoadingChanged -= OnIsBusyChanged;
                LiveValues.LoadingChanged += OnIsBusyChanged;
                LiveValues.LoadFromRepo(MeasurementDate.BlobModel.ID);
            }
            else
            {
                // When the values are already loaded, it resends them and reports not-busy
                // directly instead of reading the repository again.
                LiveValues.SendUpdate();
                OnIsBusyChanged(false);
            }
        }


        public override Task OnLiveValueSuccess(List<byte> response) => throw new NotImplementedException();

        public Task UpdateFormatedNames()
        {
            // Items are formatted in parallel on a pool thread, so MakeFormatedValue runs
            // concurrently for different items.
            return Task.Run(() => Parallel.ForEach(AllValues, item => item.MakeFormatedValue()));
        }

        protected override string GetInitGraphToken() => InitModbusSavedSelectedValuesGraph;
    }
}
