/*
 * Runs a live MQTT device. On connect it restores a remembered state, hooks the message handler
 * and subscribes when the broker kept no session. Each message from its own client id is parsed
 * into the shared LiveValues collection, which refreshes the table, graph and device creator.
 * While logging, each message also saves the values under the measurement's blob id. A disconnect
 * remembers the current state, switches to Reset and reconnects; if that fails, it retries through
 * Connect after two seconds.
 */
using CommandCommunication.Interface;
using CommandCommunication.Message;
using CommandCommunication.Model;
using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MqttCommunication.Collections;
using MqttCommunication.Helper;
using MqttCommunication.Interface;
using MqttCommunication.Models;
using MqttCommunication.Service;
using MqttCommunication.Subscription;
using SELROVIA.Modbus.Types;
using MQTTnet;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MqttCommunication.Devices
{
	public class LiveMqttDevice : BaseMqttDevice
	{
		public event EventHandler MessageReceived;

		/// <summary>
		/// State to restore after a reconnect: SetSavedState never stores Starting or Reset, and
		/// GetSavedState turns anything but Stopped, Logging or Away into Stopped.
		/// </summary>
		private DeviceState _savedDeviceState = DeviceState.Stopped;

		public LiveMqttDevice(MqttConnectionControlModel connectionControlModel, IMqttRepository repository) : base(repository)
		{
			JsonLookUpHelper.LoadDevices();

			ConnectionControl = connectionControlModel;
			Subscriptions = repository.GetSubscriptionsByID(connectionControlModel.ID);
			Name = ConnectionControl.ClientId;
		}

		/// <summary>
		/// Reads the timestamps of only the first LiveValues entry that holds values; if no entry
		/// has values, the sequence is empty.
		/// </summary>
		private IEnumerable<DateTime> GetReceivedDates =>
			LiveValues?.
			Where(v => v.ValueList?.Count > 0).
			Select(values => values.ValueList.Select(v => v.Date)).
			DefaultIfEmpty(Enumerable.Empty<DateTime>()).
			First();

		public bool CanStartLogging => _deviceCreator != null && _deviceCreator.IsReady;

		/// <summary>
		/// With more than ten distinct dates, the span from the newest to the 11th newest is
		/// divided by 10 (12:00:50 back to 12:00:00 gives 5 s). With 2 to 10 dates, the
		/// first-to-last span is divided by count minus 1 (3 dates over 20 s gives 10 s). Fewer
		/// than two gives Zero.
		/// </summary>
		public TimeSpan DetectedInterval
		{ 

			get
			{
				var _dates = GetReceivedDates.Distinct().ToList();

				if (_dates.Count > 1)
				{
					if (_dates.Count > 10)
					{
						_dates.Sort();
						_dates.Reverse();

						var span = _dates[0] - _dates[10];

						return TimeSpan.FromSeconds(Math.Round((span.TotalSeconds / 10)));
					}

					return TimeSpan.FromSeconds(Math.Round((GetLastDate - GetFirstDate).TotalSeconds / (_dates.Count - 1)));
				}

				return TimeSpan.Zero;
			}

		}

		protected override string GetInitGraphToken()
		{
			return InitMqttLiveSelectedValuesGraph;
		}

		private void SetSavedState(DeviceState deviceState)
		{
			switch (deviceState)
			{
				case DeviceState.Starting:
				case DeviceState.Reset:
					return;
			}

			_savedDeviceState = deviceState;
		}

		private DeviceState GetSavedState()
		{
			if (_savedDeviceState == DeviceState.Stopped
				|| _savedDeviceState == DeviceState.Logging
				|| _savedDeviceState == DeviceState.Away)
			{
				return _savedDeviceState;
			}

			return DeviceState.Stopped;
		}

		private async Task SetValuesChanged(MqttResceivedMessageItem receivedMessageItem)
		{
			if (receivedMessageItem.ValuesChanged)
			{
				TableValues?.OnSelectedChange(LiveValues);

				// The graph only ever receives the first one or two entries.
				switch (LiveValues?.Count)
				{
					case null:
					case 0:
						break;
					case 1:
						GraphValues?.OnSelectedChange(LiveValues.Take(1));
						break;
					default:
						GraphValues?.OnSelectedChange(LiveValues.Take(2));
						break;
				}

				_deviceCreator.RefreshDevice(LiveValues);

				// Selected values are rebuilt, and both the init and update graph messages are
				// sent, only once there are at least two entries.
				if (LiveValues?.Count > 1)
				{
					await MakeSelectedValues();
					Messenger.Default.Send(GraphValues, InitMqttLiveSelectedValuesGraph);
					Messenger.Default.Send(GraphValues, UpdateMqttLiveSelectedValuesGraph);
				}
			}
		}

		/// <summary>
		/// The device creator is built once, from the first message that carries a selected device;
		/// later messages do not replace it.
		/// </summary>
		private void SetDeviceInfo(MqttResceivedMessageItem receivedMessageItem)
		{
			if (_deviceCreator == null && receivedMessageItem.SelectedDevice != null)
			{
				_deviceCreator = new SavedDeviceCreator(receivedMessageItem.SelectedDevice, Repo);

				Name = _deviceCreator.Name;
			}
		}

		/// <summary>
		/// Starting from Stopped clears old data and writes the new measurement records before
		/// switching to Logging, so incoming values have a blob id to save under; any other state
		/// just stops.
		/// </summary>
		public void StartStopLogging()
		{
			if(DeviceState == DeviceState.Stopped)
			{
				ResetForNewMeasurement();
				InitialSave();
				DeviceState = DeviceState.Logging;
			}
			else
			{
				DeviceState = DeviceState.Stopped;
			}
		}

		#region LOGGING

		private void InitialSave()
		{
			// The measurement date must be saved first, because its BlobModel.ID becomes the refID
			// of the device record.
			MeasurementDate.SaveToRepo();

			SaveToRepo(refID: MeasurementDate.BlobModel.ID);
		}

		#endregion

		private void ResetForNewMeasurement()
		{
			MeasurementDate.ResetBlob();

			ResetBlob();

			LiveValues.ResetAllBlobs();
			LiveValues.ResetAllValues();
		}

		public DateTime GetLastDate => GetReceivedDates.Max();

		public DateTime GetFirstDate => GetReceivedDates.Min();

		protected override async void OnConnected(object sender, EventArgs e)
		{
			try
			{
				if (e is MqttClientConnectedEventArgs connectedEventArgs)
				{
					DeviceState = GetSavedState();

					_onSuccess?.Invoke(this);

					// Removing before adding keeps repeated connects from registering the handler
					// twice.
					ClientService.ApplicationMessageReceivedAsync -= OnApplicationMessageReceivedAsync;
					ClientService.ApplicationMessageReceivedAsync += OnApplicationMessageReceivedAsync;

					// PREVENT OVERLOAD
					if (!connectedEventArgs.ConnectResult.IsSessionPresent)
						await ClientService.SubscribeAsync(Subscriptions);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(GetType().Name);
				System.Diagnostics.Debug.WriteLine(ex.Message);
				System.Diagnostics.Debug.WriteLine(ex.StackTrace);
			}
		}

		protected override async void OnDisconnected(object sender, EventArgs args)
		{
			// Zero and Reset are ignored; Reset is set while reconnecting, so a disconnect during
			// that attempt does not start a second one.
			if (DeviceState == DeviceState.Zero || DeviceState == DeviceState.Reset)
				return;

			try
			{
				ClientService.ApplicationMessageReceivedAsync -= OnApplicationMessageReceivedAsync;

				// Reconnect

				SetSavedState(DeviceState);

				DeviceState = DeviceState.Reset;

				await ClientService.ReconnectAsync();

				DeviceState = GetSavedState();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(GetType().Name);
				System.Diagnostics.Debug.WriteLine(ex.Message);

				// Both handlers are cleared before the retry through Connect, so the failed client
				// no longer raises them.
				ClientService.Connected = null;
				ClientService.Disconnected = null;

				await Task.Delay(2000);

				// A switch to Zero or a Disconnect during the delay cancels the retry.
				if (DeviceState == DeviceState.Zero || DeviceState == DeviceState.Disconnected)
					return;

				DeviceState = DeviceState.Reset;

				await Connect(_onSuccess, null);
			}
		}

		public override Task OnApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs args)
		{
			// Runs on the thread pool. Messages for another client id are dropped, and
			// unsuccessful reason codes are marked handled without being processed.
			return Task.Run(async () =>
			{
				if (ConnectionControl.ClientId != args.ClientId)
					return;

				// WORKAROUND
				if (LiveValues == null)
				{
					LiveValues = new LiveMqttValuesCollection(Repo);
				}

				if (args.ReasonCode == MqttApplicationMessageReceivedReasonCode.Success)
				{
					// The payload is copied into an array before parsing.
					var receivedMessageItem = new MqttResceivedMessageItem(_deviceCreator?.Device, LiveValues, args.ApplicationMessage.Payload.ToArray());

					args.IsHandled = true;

					SetDeviceInfo(receivedMessageItem);

					await SetValuesChanged(receivedMessageItem);

					lock (this)
					{
						if (HasFocus)
						{
							Messenger.Default.Send(GraphValues, UpdateMqttLiveSelectedValuesGraph);
						}
					}

					// ONLY IF LOGGIN
					if (DeviceState == DeviceState.Logging && MeasurementDate.BlobModel != null)
					{
						LiveValues.ResetBlob();
						LiveValues.SaveToRepo(MeasurementDate.BlobModel.ID);
					}

					MessageReceived?.Invoke(this, EventArgs.Empty);

					// The computed date and interval properties do not raise their own
					// notifications, so they are raised here after each message.
					RaisePropertyChanged("GetLastDate");
					RaisePropertyChanged("DetectedInterval");
				}
				else
				{
					args.IsHandled = true;
				}
			});
		}
	}
}
