/*
 * Serialises commands to a device so only one is in flight at a time. OnSendCommand queues a
 * command, CheckCommandQueue sends it when no command is current, and the device's
 * SendCommandFinished event frees the line and sends the next one. Each send starts a timeout
 * timer. A timeout resets the device and resends the command, and a DeviceResend event pushes the
 * deadline back. After four resends, the command's OnError gets a "NoAnswerFromDevice" exception
 * on the UI thread. A Disconnected event detaches the handlers and nulls the queue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Tools.Interfaces;

namespace CommandCommunication
{
    public class DeviceConnector : ObservableObject
    {
        /// <summary>
        /// Also the timer period, so a command is given up after five timeouts, about 20 seconds
        /// after it was first sent.
        /// </summary>
        private static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromSeconds(4);

        private readonly IDispatcher _dispatcher;
        private Timer _timer;
        private Queue<ICommandWithActions> _commandsToSend;
        /// <summary>
        /// The command sent and still awaiting completion; null means the line is free and
        /// CheckCommandQueue may send the next one.
        /// </summary>
        private ICommandWithActions _actualCommand;
        private IMRUDeviceModel _device;
        private int _retries;

        private readonly object _locker = new object();
        /// <summary>
        /// Set when the no-answer error is reported and never cleared in this class, so each
        /// connector raises that error at most once.
        /// </summary>
        private bool _disconnecting;

        public DeviceConnector(IMRUDeviceModel device, IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            Device = device;
            // These three subscriptions are removed again in OnDisconnect.
            Device.Disconnected += OnDisconnect;
            Device.SendCommandFinished += OnSendCommandFinished;
            Device.DeviceResend += OnDeviceResend;
            _commandsToSend = new Queue<ICommandWithActions>();
        }

        public IMRUDeviceModel Device
        {
            get { return _device; }
            set { Set(ref _device, value); }
        }

        /// <summary>
        /// Both callers already hold _locker; the nested lock in CheckCommandQueue is taken again
        /// by the same thread, which Monitor allows.
        /// </summary>
        private void ResetCommandAndCheckQueue()
        {
            ResetTimer();
            _actualCommand = null;
            CheckCommandQueue();
        }

        private void RetryCommand()
        {
            // The old timer is disposed before the resend creates a new one, so the retry gets a
            // full fresh timeout.
            Device?.Reset();
            _retries++;
            ResetTimer();
            SendActualCommand();
        }

        /// <summary>
        /// Drops the queue, the current command and its timeout timer.
        /// </summary>
        public void DequeueAll()
        {
            ResetTimer();
            _actualCommand = null;
            // A fresh queue is assigned, so OnSendCommand accepts commands again even if a
            // disconnect had set the queue to null.
            _commandsToSend = new Queue<ICommandWithActions>();
            // Blocks the calling thread for 100 ms before returning.
            Task.Delay(100).Wait();
        }

        private void ResetTimer()
        {
            lock (this)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void SendActualCommand()
        {
            // With no current command nothing is sent and no timer starts.
            if (_actualCommand == null) return;
            Device.SendCommand(_actualCommand);
            // Created only after SendCommand returns, so a send that throws leaves no timer
            // running.
            _timer = new Timer(OnTimeout, null, DEFAULT_TIMEOUT, DEFAULT_TIMEOUT);
        }

        private void CheckCommandQueue([CallerMemberName] string callerMember = "")
        {
            try
            {
                lock (_locker)
                {
                    // Returns while a command is in flight, or when the queue is empty or null
                    // after a disconnect.
                    if (_actualCommand != null) return;
                    if ((_commandsToSend?.Count ?? 0) == 0) return;
                    _actualCommand = _commandsToSend.Dequeue();
                    SendActualCommand();
                }
            }
            catch (Exception ex)
            {
                // A failed send clears the current command and reports the exception to its
                // OnError, then tries the next queued command. Each failure removes one command,
                // so the recursion ends when the queue is empty or a send succeeds.
                ICommandWithActions command;
                lock (_locker)
                {
                    command = _actualCommand;
                    _actualCommand = null;
                }
                if (command != null)
                {
                    // Without a dispatcher the error is not reported.
                    _dispatcher?.CheckBeginInvokeOnUI((() =>
                    {
                        command.OnError?.Invoke(ex);
                    }));
                }
                CheckCommandQueue();
            }
        }

        private void OnDisconnect(object sender, EventArgs e)
        {
            Device.Disconnected -= OnDisconnect;
            Device.SendCommandFinished -= OnSendCommandFinished;
            Device.DeviceResend -= OnDeviceResend;
            ResetTimer();
            _actualCommand = null;
            // A null queue makes OnSendCommand drop new commands and makes CheckCommandQueue do
            // nothing.
            _commandsToSend = null;
        }

        /// <summary>
        /// Send a event so a command should be sent. The connector check if the communication pipline is clear and send the command or que it
        /// </summary>
        /// <param name="command"></param>
        public void OnSendCommand(ICommandWithActions command)
        {
            if (_commandsToSend == null) return;
            _commandsToSend.Enqueue(command);
            CheckCommandQueue();
        }

        private async void OnSendCommandFinished()
        {
            // The device event returns at once, and the line is freed and the next command sent
            // from the continuation.
            await Task.Delay(10);
            lock (_locker)
            {
                // Completion ends the retry cycle, so the next command starts with zero retries.
                _retries = 0;
                ResetCommandAndCheckQueue();
            }
        }

        private void OnDeviceResend()
        {
            // Restarts the countdown without counting a retry; with no timer running nothing
            // happens.
            _timer?.Change(DEFAULT_TIMEOUT, DEFAULT_TIMEOUT);
        }

        private void OnTimeout(object state)
        {
            lock (_locker)
            {
                // Counts 0 to 3 still resend: timeouts 1 to 4 each resend and raise the count to
                // 4, so timeout 5 gives up.
                if (_retries <= 3)
                {
                    RetryCommand();
                    return;
                }
                _retries = 0;
                // Whether or not the error is reported, the line is freed below and the next
                // queued command is sent.
                if (_actualCommand != null && !_disconnecting)
                {
                    _disconnecting = true;
                    var command = _actualCommand;

                    _dispatcher?.CheckBeginInvokeOnUI((() =>
                    {
                        command.OnError?.Invoke(new Exception("NoAnswerFromDevice"));
                    }));
                }
                ResetCommandAndCheckQueue();
            }
        }
    }
}
