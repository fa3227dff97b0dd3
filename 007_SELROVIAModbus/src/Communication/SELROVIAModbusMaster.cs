/*
 * Queues Modbus read jobs and runs them one at a time against a slave, using the read and write
 * operations that subclasses implement. ReadFromServer adds a job and calls CheckAddressQueue,
 * which makes the next job current only when none is running. CheckReadFromServer then reads that
 * job's units one by one by calling itself, and when the job ends it calls CheckAddressQueue
 * again, so a single awaited call chain drains the queue. A finished job with a timeout of two
 * seconds or less is kept as PreviousData and can stand in for a later job that fails or times
 * out. Writes do not go through the queue; WriteToServer sends them directly.
 */
using SELROVIA.Modbus.Exceptions;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SELROVIA.Modbus.Communication
{
    /// <summary>
    /// Represents the abstract base class for a modbus master.
    /// </summary>
    /// <remarks>
    /// Creates an instance of the SELROVIAModbusMaster.
    /// </remarks>
    /// <param name="connectionModel"></param>
    public abstract class SELROVIAModbusMaster(
        ModbusConnectionModel connectionModel) : IDisposable
    {
        /// <summary>
        /// The input queue.
        /// </summary>
        private readonly Queue<ModbusAddressHelper> _addressQueue = new();

        /// <summary>
        /// The current reader.
        /// </summary>
        private ModbusAddressHelper _actualAddressHelper;

        /// <summary>
        /// Used here only to build log file names, in the form "{Name}_{model}".
        /// </summary>
        protected ModbusConnectionModel _connectionModel = connectionModel;

        /// <summary>
        /// Holds the units of the last finished job whose timeout was two seconds or less. It is
        /// null when no such result is kept or when its fallback tries are used up.
        /// </summary>
        private PreviousData _previousData;

        /// <summary>
        /// The disposed state.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// The current job.
        /// </summary>
        public object CurrentJob => $"{_actualAddressHelper}";

        /// <summary>
        /// The lock is static, so every master instance in the process shares it. It guards the
        /// queue and the clearing of the current job.
        /// </summary>
        protected static object _locker = new();



        /// <summary>
        /// Finalizes an instance of the <see cref="SELROVIAModbusMaster"/> class.
        /// </summary>
        ~SELROVIAModbusMaster() => Dispose(false);

        /// <summary>
        /// Reads from given input registers
        /// in result data will be stored after the transaction
        /// has received an answer from the slave.
        /// </summary>
        /// <param name="dataUnit">The data unit to execute the reading.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>A Task.</returns>
        protected abstract Task<ushort[]> ReadInputRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token);


        /// <summary>
        /// Writes to holding registers.
        /// </summary>
        /// <param name="dataUnit">The data unit to execute the writing.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>A Task.</returns>
        protected abstract Task WriteRegistersAsync(ModbusDataUnit dataUnit, CancellationToken token);

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        internal void Init()
        {
            // With the fallback cleared, the next failed read reports its error instead of
            // replaying old units.
            _previousData = null;
        }

        /// <summary>
        /// Reads current queue size.
        /// </summary>
        /// <returns></returns>
        public int GetQueueSize() => _addressQueue.Count;

        /// <summary>
        /// Reads from given input registers
        /// in result data will be stored after the transaction
        /// has received an answer from the slave.
        /// </summary>
        /// <param name="addressHelper">The address and the onData handler.</param>
        /// <returns>A Task.</returns>
        public Task ReadFromServer(ModbusAddressHelper addressHelper)
        {
            lock (_locker)
            {
                // A job with a timeout of two seconds or less discards every job still waiting, so
                // only the newest short job waits behind the running one. Longer jobs are queued
                // without clearing anything.
                if (addressHelper.TimeOutSpan <= TimeSpan.FromSeconds(2))
                    _addressQueue.Clear();
                _addressQueue.Enqueue(addressHelper);
            }
            // If a job is already running, this returns false at once, and the running call chain
            // picks up the new job later.
            return CheckAddressQueue();
        }


        /// <summary>
        /// Writes to holding registers.
        /// </summary>
        /// <param name="addressHelper">The register to write.</param>
        /// <returns>A Task.</returns>
        internal async Task WriteToServer(ModbusAddressHelper addressHelper)
        {
            try
            {
                byte[] reponse = null;
                // Each pass takes the helper's next unit until the helper reports it is finished.
                // If it is finished before the first pass, OnSuccess receives null.
                while (!addressHelper.IsFinished)
                {
                    var nextUnit = addressHelper.NextUnit;
                    // Only the first unit sets the reply, which is the BitConverter byte form of
                    // that unit's start address.
                    reponse ??= BitConverter.GetBytes(nextUnit.StartAddress);
                    // Writes get no cancellation token, so only the subclass implementation limits
                    // how long one can take.
                    await WriteRegistersAsync(nextUnit,
                        default);
                }
                addressHelper.OnSuccess(reponse?.ToList());
                addressHelper.Dispose();
            }
            catch (Exception ex)
            {
                // A failed write stops the loop, so the remaining units are not written, and the
                // exception goes to OnError.
                if (addressHelper != null)
                {
                    addressHelper.OnError(ex);
                    addressHelper.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks the address queue and executes the next read operation if there are units available and no read operation is currently running.
        /// </summary>
        /// <returns>True: Data query successful; false: No data query</returns>
        public async Task<bool> CheckAddressQueue()
        {
            bool dequeued = false;
            lock (_locker)
            {
                // A new job is taken only when no job is current, which keeps reads strictly one
                // at a time.
                if (_actualAddressHelper == null && _addressQueue?.Count > 0)
                {
                    _actualAddressHelper = _addressQueue.Dequeue();
                    dequeued = true;
                }
            }
            if (dequeued)
            {

                try
                {
                    _actualAddressHelper.NewRequest();

                    Tools.Helper.FileHelper.WriteToFile($"{_actualAddressHelper}, TimeOut: {_actualAddressHelper.TimeOutSpan}",
                        "NewRequest", $"{_connectionModel.Name}_{_connectionModel}");

                    var token = new CancellationTokenSource();
                    // The token cancels 300 ms before the job's own timeout; for example, a 2 s
                    // timeout cancels after 1.7 s. The same token covers every unit of the job.
                    token.CancelAfter(_actualAddressHelper.TimeOutSpan.Subtract(TimeSpan.FromMilliseconds(300)));
                    // This await covers the whole job and, through the calls back into
                    // CheckAddressQueue, every job queued after it.
                    await CheckReadFromServer(token.Token).ConfigureAwait(continueOnCapturedContext: false);
                    return true;
                }
                catch (Exception ex)
                {
                    Tools.Helper.FileHelper.WriteToFile(ex.Message ?? "",
                        "NewRequest", $"{_connectionModel.Name}_{_connectionModel}");
                    // After a failure the job gets the error, then is disposed and cleared so the
                    // next queued job can start. The method still returns false.
                    lock (_locker)
                    {
                        if (_actualAddressHelper != null)
                        {
                            _actualAddressHelper.OnError?.Invoke(ex);
                            _actualAddressHelper.Dispose();
                            _actualAddressHelper = null;
                        }
                    }
                    await CheckAddressQueue();
                }
            }


            return false;
        }

        /// <summary>
        /// Checks the current read process, and write the received data.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>A Task.</returns>
        private async Task CheckReadFromServer(CancellationToken token)
        {
            try
            {
                if (_actualAddressHelper != null)
                {
                    // A finished helper means every unit has been read.
                    if (_actualAddressHelper.IsFinished)
                    {
                        // Only short-timeout jobs become fallback data. Finishing a longer job
                        // drops any earlier fallback.
                        _previousData = _actualAddressHelper.TimeOutSpan <= TimeSpan.FromSeconds(2) ?
                            new PreviousData(_actualAddressHelper.RequestDate, _actualAddressHelper.DataUnits) : null;

                        // The finish callbacks get a clone because the original is disposed just
                        // below. SetFinished is not awaited, so its callbacks can still be running
                        // while the next job starts.
                        SetFinished(_actualAddressHelper.Clone());
                        lock (_locker)
                        {
                            if (_actualAddressHelper != null)
                            {
                                _actualAddressHelper.Dispose();
                                _actualAddressHelper = null;
                            }
                        }
                        Tools.Helper.FileHelper.WriteToFile($"{_actualAddressHelper}",
                            "Check queue", $"{_connectionModel.Name}_{_connectionModel}");

                        // Starts the next queued job, if there is one.
                        await CheckAddressQueue();
                    }
                    else
                    {
                        var nextUnit = _actualAddressHelper.NextUnit;
                        var response = await ReadInputRegistersAsync(nextUnit, token);
                        // A null or empty reply counts as no response.
                        if (response?.Length > 0)
                        {
                            _actualAddressHelper.Received();
                            Tools.Helper.FileHelper.WriteToFile($"{_actualAddressHelper}",
                           "Received", $"{_connectionModel.Name}_{_connectionModel}");


                            // The raw registers are stored on the unit before the unit is handed
                            // to the helper.
                            nextUnit.SetData(response);

                            await _actualAddressHelper.SetReceivedDataAsync(nextUnit);
                            // The timeout is checked only after a unit has arrived. A job that
                            // runs out of time before all its units are read is abandoned: it is
                            // served from the fallback if possible, or else failed with
                            // ModbusTimeoutException.
                            if (_actualAddressHelper.IsTimeout && !_actualAddressHelper.IsFinished)
                            {
                                if (!TryFillWithPreviousData())
                                {
                                    lock (_locker)
                                    {
                                        if (_actualAddressHelper != null)
                                        {
                                            Tools.Helper.FileHelper.WriteToFile($"TimeOut",
                                        "Error", $"{_connectionModel.Name}_{_connectionModel}");
                                            _actualAddressHelper.OnError?.Invoke(new ModbusTimeoutException("Timeout",
                                               _actualAddressHelper.RequestDate, DateTime.Now));
                                            _actualAddressHelper.Dispose();
                                            _actualAddressHelper = null;
                                        }
                                    }
                                }
                                await CheckAddressQueue();
                            }
                            else
                            {
                                // Reads the next unit with the same token, adding one level of
                                // recursion per unit.
                                await CheckReadFromServer(token);
                            }
                        }
                        else
                        {
                            // With no reply, the job is served from the fallback if possible, or
                            // else failed with ModbusNoDataException. Either way the queue moves
                            // on below.
                            if (!TryFillWithPreviousData())
                            {
                                lock (_locker)
                                {
                                    if (_actualAddressHelper != null)
                                    {
                                        Tools.Helper.FileHelper.WriteToFile($"ModbusNoResponse",
                                        "NoData", $"{_connectionModel.Name}_{_connectionModel}");
                                        _actualAddressHelper.OnError?.Invoke(new ModbusNoDataException("No response",
                                            _actualAddressHelper.RequestDate, DateTime.Now));
                                        _actualAddressHelper.Dispose();
                                        _actualAddressHelper = null;
                                    }
                                }
                            }
                            await CheckAddressQueue();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation through the token, ends the job the same
                // way: from the fallback if possible, otherwise through OnError.
                if (!TryFillWithPreviousData())
                    lock (_locker)
                    {
                        if (_actualAddressHelper != null)
                        {
                            Tools.Helper.FileHelper.WriteToFile($"{ex}",
                                        "Error", $"{_connectionModel.Name}_{_connectionModel}");
                            _actualAddressHelper?.OnError?.Invoke(ex);
                            _actualAddressHelper.Dispose();
                            _actualAddressHelper = null;
                        }
                    }

                await CheckAddressQueue();
            }
        }

        private bool TryFillWithPreviousData()
        {
            // MaxTries is true while the try count is at most 3 and no more than 6 s have passed
            // since the stored request date, measured against UtcNow.
            if (_actualAddressHelper != null && _previousData?.MaxTries() == true)
            {
                Tools.Helper.FileHelper.WriteToFile($"{_previousData}",
                   "UseLastData", $"{_connectionModel.Name}_{_connectionModel}");
                _previousData.NextTry();
                // A clone of the current job receives the stored units and finishes
                // asynchronously. The current job itself is disposed and cleared here.
                SetData(_actualAddressHelper.Clone(), _previousData.Units);
                lock (_locker)
                {
                    if (_actualAddressHelper != null)
                    {
                        _actualAddressHelper.Dispose();
                        _actualAddressHelper = null;
                    }
                }
                // The count starts at 1, and each fallback raises it: first to 2, then to 3, then
                // to 4, where NoMoreTries becomes true and the data is dropped. So one stored
                // result serves at most three fallbacks, all within six seconds.
                if (_previousData?.NoMoreTries() == true)
                    _previousData = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs as async void and is never awaited. Exceptions from the finish callbacks are logged
        /// rather than rethrown, and the helper is disposed whether or not they succeed.
        /// </summary>
        private static async void SetFinished(ModbusAddressHelper modbusAddressHelper)
        {
            try
            {
                await modbusAddressHelper?.InvokeFinished();
            }
            catch (Exception ex)
            {
                Tools.Helper.FileHelper.WriteToFile($"{ex}", "Error", nameof(SELROVIAModbusMaster));
            }
            finally
            {
                modbusAddressHelper?.Dispose();
            }
        }

        /// <summary>
        /// Waits until all units are stored on the clone, then passes it to SetFinished, which
        /// finishes and disposes it.
        /// </summary>
        private static async void SetData(ModbusAddressHelper modbusAddressHelper, IList<ModbusDataUnit> units)
        {
            await modbusAddressHelper.SetAllDataAsync(units);
            SetFinished(modbusAddressHelper);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is set and no resources are released, so later calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources here
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stores a finished job's units together with its request date, and counts how many times
        /// they have stood in for a failed job.
        /// </summary>
        private class PreviousData
        {
            private const int MAX_TRIES = 3;
            private static TimeSpan MAX_TIME_SPAN = TimeSpan.FromSeconds(6);
            private int _tryCount = 0;
            private readonly DateTime _requestDate;

            public PreviousData(DateTime requestDate, IList<ModbusDataUnit> dataUnits)
            {
                _requestDate = requestDate;
                _tryCount = 1;
                // ToList copies the list, but the units in it are the same objects that the
                // finished job held.
                Units = dataUnits.ToList();
            }

            public IList<ModbusDataUnit> Units { get; }

            public bool MaxTries()
                => _tryCount <= MAX_TRIES && DateTime.UtcNow.Subtract(_requestDate) <= MAX_TIME_SPAN;

            public bool NoMoreTries() => !MaxTries();

            public void NextTry() => _tryCount++;

            public override string ToString() => $"Retry: {_tryCount}/{MAX_TRIES}, Units: {Units.Count}";
        }

        /// <summary>
        /// Calls to this method are compiled only where the DEBUG1 symbol is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG1")]
        private void DebugOutput(ushort[] response, string category)
        {
#pragma warning disable CS4014 // Da auf diesen Aufruf nicht gewartet wird, wird die Ausführung der aktuellen Methode vor Abschluss des Aufrufs fortgesetzt.
            Task.Run(() =>
            {
            });
#pragma warning restore CS4014 // Da auf diesen Aufruf nicht gewartet wird, wird die Ausführung der aktuellen Methode vor Abschluss des Aufrufs fortgesetzt.
        }
    }
}
