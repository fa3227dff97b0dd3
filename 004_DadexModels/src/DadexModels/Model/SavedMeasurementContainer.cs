/*
 * Container for a measurement read back from the database instead of from a live device.
 * LoadFromDataBase runs on a worker task that first waits for _constructed, then loads directory,
 * values and control data for the blob's ID in that order and applies the control fields.
 * Completion is reported through LoadingFinished with this container, or with null when loading
 * faults or MeasureValues reports null.
 */
using CommandCommunication.Interface;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommandCommunication.Message;
using ClientModels.Models.Measurement;
using GalaSoft.MvvmLight.Messaging;
using CommandCommunication.Types;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.XmlResources;

namespace DadexModels.Model
{
    public class SavedMeasurementContainer : MeasurementContainer
    {
        public override event Action<IMeasurementContainer> LoadingFinished;

        // The base constructor starts the load; it waits until this constructor has subscribed.
        private readonly ManualResetEventSlim _constructed = new ManualResetEventSlim();

        public SavedMeasurementContainer(MeasurementDate measurementDate) : base(measurementDate)
        {            
            _constructed.Set();
        }

        public SavedMeasurementContainer(MeasurementDate measurementDate, Action<IMeasurementContainer> onLoadingFinished) : base(measurementDate)
        {
            // Removing before adding keeps a single subscription even if the same handler is
            // passed again. Only this constructor subscribes OnMeasureValuesLoadingFinished, so
            // with the other one this class reports no successful load.
            LoadingFinished -= onLoadingFinished;
            LoadingFinished += onLoadingFinished;
            MeasureValues.LoadingFinished -= OnMeasureValuesLoadingFinished;
            MeasureValues.LoadingFinished += OnMeasureValuesLoadingFinished;
            _constructed.Set();
        }

        private void OnMeasureValuesLoadingFinished(AllMeasureValues measureValues)
        {
            if (measureValues == null)
            {
                LoadingFinished?.Invoke(null);
                return;
            }

            LoadingFinished?.Invoke(this);
        }

        public void OnBusyChanged(bool isLoading)
        {
            // Runs on every busy change, start or end, because isLoading is not checked. Each
            // time, a statistics message with a snapshot of all values is sent, along with a
            // "MeasurementLoaded" message carrying this container.
            RaisePropertyChanged(nameof(IsBusy));
            Messenger.Default.Send(new StatisticMessage(AllValues.ToList()));
            Messenger.Default.Send(this, "MeasurementLoaded");
        }

        public override void LoadFromDataBase(bool silent = false)
        {
            Task.Run(() =>
            {
                // Blocks this worker until a constructor has finished its subscriptions.
                _constructed.Wait();
                // This registration removes itself on the first "Update" message sent with the
                // "Values" token.
                Messenger.Default.Register<string>(this, "Values", msg =>
                {
                    if (msg.Equals("Update"))
                    {
                        Messenger.Default.Unregister<string>(this, "Values");
                    }
                });

                base.LoadFromDataBase(silent);

                // Subscribed before the writer loads, so its ID changes reach MeasureValues.
                DirectoryWriter.WrittenIDsChanged += MeasureValues.OnWrittenIDsChanged;

                DirectoryWriter.LoadFromRepo(MeasurementDate.BlobModel.ID, false);

                // Subscribed before loading, so busy changes during the load are seen.
                MeasureValues.LoadingChanged += OnBusyChanged;
                MeasureValues.LoadFromRepo(MeasurementDate.BlobModel.ID, false);

                MeasureValues.OnMeasureInfoChanged(MeasureControl.MeasureInfoFromDevice);
                MeasurementControl.LoadFromRepo(MeasurementDate.BlobModel.ID, false);

                UpdateControls(MeasurementControl.Controls?.XMLFields);
            }).ContinueWith(t =>
            {
                var error = t.Exception;
                LoadingFinished?.Invoke(null);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public override bool IsBusy => MeasureValues.IsLoading;

        public override ConnectionType ConnectionType => ConnectionType.Saved;

        public override string ConnectionDescription => ConnectionType.ToString();

        protected override string GetInitGraphToken()
        {
            return InitSavedSelectedValuesGraph;
        }
    }
}
