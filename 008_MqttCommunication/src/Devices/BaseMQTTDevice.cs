/*
 * Connects a device model to an MQTT broker through the inherited ClientService. Connect attaches
 * the connected and disconnected handlers, marks the state and reports a failed result or
 * exception through the error callback. Disconnect detaches those handlers and leaves the state
 * Disconnected on both its paths. Subclasses supply the handlers and the incoming-message handler,
 * while the command operations of the device interface throw NotSupportedException or do nothing.
 */
using MQTTnet;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DatabaseClasses;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using MqttCommunication.Subscription;

namespace MqttCommunication.Devices
{
    public abstract class BaseMqttDevice : MqttDevice, IMRUDeviceModel
    {
        /// <summary>
        /// Holds the success callback from the latest Connect call; it is protected so derived
        /// handlers can reach it, since Connect itself never invokes it.
        /// </summary>
        protected Action<IMRUDeviceModel> _onSuccess;
        private bool _hasFocus;
        public event Action DeviceResend;
        public event EventHandler Disconnected;
        public event Action SendCommandFinished;

        protected BaseMqttDevice(IBaseRepository repo) : base(repo)
        {
            HasFocus = false;
        }

        ~BaseMqttDevice()
        {
            // Called from the finalizer with false, following the standard dispose pattern.
            Dispose(false);
        }


        public IEnumerable<MqttSubscriptionItem> Subscriptions { get; protected set; }

        public static int DeviceId => 0;
        public override IMRUDeviceModel Device => this;
        public bool IsInitialStateSet { get; set; }
        public override int MeasureType => BaseMqttDevice.DeviceId;
        public bool IsConnected => ClientService.IsConnected;
        
        public bool HasFocus
        {
            get => _hasFocus;
            set
            {
                // IsInitialStateSet is cleared only when Set reports a change, so switching focus
                // in either direction drops the initial-state flag.
                if (Set(ref _hasFocus, value))
                {
                    IsInitialStateSet = false;
                }
            }
        }

        protected abstract void OnConnected(object sender, EventArgs e);
        protected abstract void OnDisconnected(object sender, EventArgs args);
        public abstract Task OnApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs eventArgs);

        public async Task Connect(Action<IMRUDeviceModel> onSuccess, Action<Exception> onError)
        {
            try
            {
                _onSuccess = onSuccess;
                // Removing the handlers before adding them keeps repeated Connect calls from
                // attaching each handler twice.
                ClientService.Connected -= OnConnected;
                ClientService.Disconnected -= OnDisconnected;
                ClientService.Connected += OnConnected;
                ClientService.Disconnected += OnDisconnected;
                // A PortAlreadyUsed state is kept as it is; any other state becomes
                // ConnectionProcess while the connection is attempted.
                DeviceState = DeviceState != DeviceState.PortAlreadyUsed
                    ? DeviceState.ConnectionProcess
                    : DeviceState.PortAlreadyUsed;
                var result = await ClientService.Connect(ConnectionControl);
                // On a non-success result code the handlers are cleared, the state becomes
                // Disconnected, the client is disconnected and the broker's reason string is
                // passed to onError.
                if (result.ResultCode != MqttClientConnectResultCode.Success)
                {
                    ClientService.Connected = null;
                    ClientService.Disconnected = null;
                    DeviceState = DeviceState.Disconnected;
                    await ClientService.Disconnect();
                    onError?.Invoke(new Exception(result.ReasonString));
                }
            }
            catch (Exception e)
            {
                // A thrown exception is reported after a one-second wait, and DeviceState is not
                // changed on this path.
                await Task.Delay(1000);
                onError?.Invoke(e);
            }
        }

        /// <summary>
        /// Callers cannot await this method; DeviceState becomes Disconnected even when
        /// disconnecting throws.
        /// </summary>
        public async void Disconnect()
        {
            try
            {
                // The handlers are cleared before disconnecting, so OnDisconnected is not called
                // for this disconnect.
                ClientService.Connected = null;
                ClientService.Disconnected = null;
                await ClientService.Disconnect();
                DeviceState = DeviceState.Disconnected;
            }
            catch (Exception)
            {
                DeviceState = DeviceState.Disconnected;
            }
        }


        public bool Equals(IMRUDeviceModel other)
        {
            if (other is BaseMqttDevice o && this is { } me)
            {
                // When both devices have connection settings, only ID, ClientId, Host and Port are
                // compared, and the device fields below are ignored.
                if (o.ConnectionControl is { } con && me.ConnectionControl is { } mycon)
                {
                    return con.ID == mycon.ID && con.ClientId == mycon.ClientId && con.Host == mycon.Host &&
                           con.Port == mycon.Port;
                }

                // Without connection settings on both sides, the devices match on DeviceID, Name,
                // Info and the ID of the measurement date's blob model.
                return o.DeviceID == me.DeviceID
                       && o.Name == me.Name
                       && o.Info == me.Info
                       && o.MeasurementDate.BlobModel.ID == me.MeasurementDate.BlobModel.ID;
            }

            // A model that is not a BaseMqttDevice never counts as equal.
            return false;
        }

        /// <summary>
        /// An MQTT device only receives; it takes no commands.
        /// </summary>
        public void SendCommand(ICommandWithActions command, int? timeout_ms = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No command is queued on an MQTT device, so there is nothing to reset.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// An MQTT device is never one of several devices on a bus, so there are no names to
        /// combine.
        /// </summary>
        public Task CombineNames()
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            // Adds no cleanup of its own and defers entirely to the base class.
            base.Dispose(disposing);
        }
    }
}
