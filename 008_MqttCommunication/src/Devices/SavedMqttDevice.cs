/*
 * Replays a stored measurement instead of a live connection. The date constructor loads the device
 * blob by the date's blob id. OnBlobSuccess parses that JSON into a SavedDeviceCreator and builds
 * the values. LoadValues then loads the value data once; later calls only resend it. Connection
 * callbacks do nothing.
 */
using CommandCommunication.Message;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using MqttCommunication.Helper;
using MqttCommunication.Models;
using SELROVIA.Modbus.Types;
using MQTTnet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MqttCommunication.Devices
{
	public class SavedMqttDevice : BaseMqttDevice
	{
		public const string ModbusSavedValueUpdate = "ModbusSavedValueUpdate";

		protected bool _isBusDevice;

		public SavedMqttDevice(CommandCommunication.Interface.ISelectedControlRepository repo, MqttDate date, bool silent = false) : base(repo)
		{
			MeasurementDate = date;

			LoadFromDataBase(silent);
		}

		/// <summary>
		/// Sets the blob directly and does not load anything from the repository.
		/// </summary>
		public SavedMqttDevice(CommandCommunication.Interface.ISelectedControlRepository repo, MqttDate date, DBBlobModel refblob) : base(repo)
		{
			MeasurementDate = date;
			BlobModel = refblob;
		}

		public SavedMqttDevice(CommandCommunication.Interface.ISelectedControlRepository repo) : base(repo)
		{
		}

		public override CommandCommunication.Interface.IMRUDeviceModel Device => null;

		/// <summary>
		/// The argument is ignored: it always raises IsBusy and broadcasts statistics over a
		/// snapshot list of AllValues.
		/// </summary>
		public void OnIsBusyChanged(bool isBusy)
		{
			RaisePropertyChanged("IsBusy");

			Messenger.Default.Send(new StatisticMessage(AllValues.ToList()));
		}

		public override bool IsBusy => LiveValues?.IsLoading == true;

		public void LoadFromDataBase(bool silent = false)
		{
			if (MeasurementDate.BlobModel == null)
				return;

			LoadFromRepo(MeasurementDate.BlobModel.ID, silent);
		}

		// Fill DeviceCreator
		public async override void OnBlobSuccess(List<byte> response)
		{
			// A null response does nothing; otherwise the bytes are decoded as UTF-8 JSON into
			// Root.
			if (response != null)
			{
				using (var stringReader = new StringReader(new string(Encoding.UTF8.GetChars(response.ToArray()))))
				using (var r = new JsonTextReader(stringReader))
				{
					var root = (Root)JsonSerializer.CreateDefault().Deserialize(r, typeof(Root));

					_deviceCreator = new SavedDeviceCreator(root, Repo);
				}

				await MakeValues(_isBusDevice).ConfigureAwait(true);

				// Models List Name Update does not work if wait =false !!
				BlobChanged?.Invoke(this);
			}
		}

		// If _deviceCreator is filled Values will be loaded (blob)
		public virtual async void LoadValues()
		{
			// Does nothing until both the measurement blob and the device creator exist.
			if (MeasurementDate.BlobModel == null || _deviceCreator == null)
				return;

			if (LiveValues?.IsLoaded == false)
			{
				await MakeValues(_isBusDevice).ConfigureAwait(true);

				// Removing before adding keeps repeated loads from subscribing twice.
				LiveValues.LoadingChanged -= OnIsBusyChanged;
				LiveValues.LoadingChanged += OnIsBusyChanged;

				// Selected values are built only when the repository load reports success.
				if (LiveValues.LoadFromRepo(MeasurementDate.BlobModel.ID))
					await MakeSelectedValues();
			}
			else
			{
				LiveValues.SendUpdate();
				OnIsBusyChanged(false);
			}
		}

		public Task UpdateFormatedNames()
		{
			return Task.Run(() =>
			{
				// The returned task finishes when MakeFormatedValue has run for every value, in
				// parallel.
				return Parallel.ForEach(AllValues,
					item => item.MakeFormatedValue());
			});
		}

		#region BASE

		protected override string GetInitGraphToken()
		{
			return InitMqttSavedSelectedValuesGraph;
		}

		protected override void OnConnected(object sender, EventArgs e)
		{
		}

		protected override void OnDisconnected(object sender, EventArgs args)
		{
		}

		public override Task OnApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs eventArgs)
		{
			return Task.CompletedTask;
		}

		#endregion
	}
}
