/*
 * Plans and tracks Modbus register transfers for one slave. For reads, the address-sorted values
 * are packed into data units of at most a maximum register count; for writes, an output array is
 * cut into back-to-back units. The caller pulls units through NextUnit and marks each exchange
 * with NewRequest and Received for timing and timeout checks. It then passes returned units to
 * SetReceivedDataAsync or SetAllDataAsync, which decode registers into the values and append raw
 * bytes to one shared response list. InvokeFinished can save the values to a blob repository
 * first, then reports the bytes through OnSuccess or a save failure through OnError.
 */
using ClientModels.Models.Measurement;
using DatabaseClasses;

using SELROVIA.Modbus.Collections;
using SELROVIA.Modbus.Extensions;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Models;
using SELROVIA.Modbus.Models.Values;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Tools.Helper;

namespace SELROVIA.Modbus.Helper
{
    public class ModbusAddressHelper : IDisposable,
        ICloneable
    {
        Action<List<byte>> _onSuccess;
        Action<Exception> _onError;
        private readonly SaveAsync _saveData;

        private bool _disposed;

        /// <summary>
        /// Restarted by NewRequest and set to null by Dispose; IsTimeout reads it.
        /// </summary>
        private Stopwatch _timeOutTimer = new Stopwatch();
        /// <summary>
        /// The constructor always overwrites this with maxRegisterLength, so the initializer never
        /// takes effect.
        /// </summary>
        private readonly int _maxDataLength = 60;
        private readonly int _slaveID;
        /// <summary>
        /// Collects the raw bytes of every decoded unit, in the order the units are handled; it is
        /// handed to OnSuccess.
        /// </summary>
        private List<byte> _response = new List<byte>();
        private IEnumerable<IModbusValue> _modbusValues;
        private DateTime? _responseDate = null;
        /// <summary>
        /// Cursor into _dataUnits, advanced by NextUnit and reset when units are rebuilt.
        /// </summary>
        private int _dataUnitIndex;
        private DateTime _requestDate;
        private List<ModbusDataUnit> _dataUnits;

        public Action<List<byte>> OnSuccess
        {
            get => _onSuccess;
            set => _onSuccess = value;
        }

        public Action<Exception> OnError
        {
            get => _onError;
            set => _onError = value;
        }

        public ModbusAddressHelper(IEnumerable<IModbusValue> modbusValues, int slaveID, int maxRegisterLength = 125, bool saveData = true)
        {
            // Sorting by start address is what lets MakeDataUnits merge values by looking only at
            // the last unit built.
            _modbusValues = modbusValues
                .OrderBy(value => value.StartAddress)
               .ToList();
            _slaveID = slaveID;
            _maxDataLength = maxRegisterLength;
            if (saveData)
                _saveData = SaveValuesAsync;
        }



        public IBlobRepository Repo { get; internal set; }
        public MeasurementDate MeasurementDate { get; internal set; }
        public TimeSpan TimeOutSpan { get; internal set; }
        public Models.ModbusConnectionModel ConnectionModel { get; internal set; }

        /// <summary>
        /// If no units have been built yet, the lifted comparison against a null count yields
        /// false.
        /// </summary>
        public bool IsFinished => _dataUnitIndex >= _dataUnits?.Count;

        /// <summary>
        /// Each read of this property hands out the current unit and moves the cursor on, so
        /// reading it also consumes a unit.
        /// </summary>
        public ModbusDataUnit NextUnit => IsFinished ? null : _dataUnits[_dataUnitIndex++];

        public bool IsTimeout
        {
            get
            {
                try
                {
                    // True once the elapsed time exceeds TimeOutSpan, for example 1.2 s elapsed
                    // against a 1 s span.
                    return TimeOutSpan.Subtract(_timeOutTimer.Elapsed) < TimeSpan.Zero;
                }
                catch
                {
                    // Any exception counts as a timeout, including the one raised after Dispose
                    // has set the timer to null.
                    return true;
                }
            }
        }

        public DateTime RequestDate => _requestDate;
        public List<ModbusDataUnit> DataUnits => _dataUnits;

        internal void NewRequest()
        {
            // Call this before sending each request: it stamps the request time passed to the
            // values and restarts the timeout clock.
            _requestDate = DateTime.Now;
            _timeOutTimer = Stopwatch.StartNew();
        }

        internal void Received()
        {
            // The response stamp is passed to ReadValueFromList and shown by ToString.
            _responseDate = DateTime.Now;
        }

        /// <summary>
        /// If the last unit ends at E and the value ends at E+8, this returns 8. Any gap addresses
        /// between them become part of the unit.
        /// </summary>
        private int GetLengthToAdd(ModbusDataUnit du, IModbusValue value) => value.EndAddress - du.EndAddress;

        private void AddEntries(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                du.Length += GetLengthToAdd(du, value);
            }
        }

        private ModbusDataUnit InitModbusData(IModbusValue value, ushort[] data = null) =>
            new ModbusDataUnit(_slaveID, value.StartAddress, value.Length, data);

        private bool IsAddressAndLengthInActualRange(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                // True only when the value lies wholly inside the last unit, so it can be read
                // from that unit with no change.
                var startAddr = value.StartAddress >= du.StartAddress;
                var endAddr = value.EndAddress <= du.EndAddress;
                return startAddr && endAddr;
            }
            return false;
        }

        private bool CanAddAddressAndLenght(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                var length = du.Length + GetLengthToAdd(du, value);
                // The start must be strictly greater, so a longer value sharing the unit's start
                // address opens a new unit instead of stretching this one.
                var startAddr = value.StartAddress > du.StartAddress;
                var endAddr = length <= _maxDataLength;
                return startAddr && endAddr;
            }
            return false;
        }

        public Task MakeDataUnits()
        {
            return Task.Run(() =>
            {
                _dataUnits = new List<ModbusDataUnit>();
                _dataUnitIndex = 0;
                // Each value is either already covered by the last unit, extends it while the
                // total stays within _maxDataLength, or starts a new unit with its own start and
                // length.
                foreach (var value in _modbusValues)
                {
                    if (_dataUnits.Count < 1)
                    {
                        var data = InitModbusData(value);
                        _dataUnits.Add(data);
                    }
                    else
                    {
                        if (IsAddressAndLengthInActualRange(value))
                            continue;

                        if (CanAddAddressAndLenght(value))
                            AddEntries(value);
                        else
                        {
                            var data = InitModbusData(value);
                            _dataUnits.Add(data);
                        }
                    }
                }
            });
        }

        public Task MakeOutputDataUnits(ushort[] data = null)
        {
            // Each chunk holds at most _maxDataLength registers.
            var chunks = data.Split(_maxDataLength);
            _dataUnits = new List<ModbusDataUnit>();
            _dataUnitIndex = 0;
            foreach (var chunk in chunks)
            {
                if (_dataUnits.Count < 1)
                {
                    // Only the first unit uses an address from the values: the first one after
                    // sorting, so the lowest start address.
                    var md = new ModbusDataUnit(_slaveID,
                    _modbusValues.ElementAt(0).StartAddress,
                    chunk.Count(), 
                    chunk.ToArray());
                    _dataUnits.Add(md);
                }
                else
                {
                    var du = _dataUnits.Last();
                    // Each later unit begins where the previous one ends, so the chunks are
                    // written to consecutive address ranges.
                    var md = new ModbusDataUnit(_slaveID, 
                        du.EndAddress,
                    chunk.Count(),
                    chunk.ToArray());
                    _dataUnits.Add(md);
                }
            }

            return Task.CompletedTask;
        }

        public Task InvokeFinished()
        {
            // With saving enabled, the success callback runs after the save task ends, or the error
            // callback if it faulted. Otherwise it runs on the thread pool.
            return _saveData?.Invoke().ContinueWith(result =>
            {
                if (result.IsFaulted)
                    _onError?.Invoke(result.Exception);
                else
                    _onSuccess?.Invoke(_response);
            }) ?? Task.Run(() =>
            {
                _onSuccess?.Invoke(_response);
            });
        }
        Task SaveValuesAsync()
        {
            // The connect read comes before a measurement record exists: nothing to save yet.
            if (MeasurementDate?.BlobModel == null)
                return Task.CompletedTask;
            return Task.Run(() =>
            {
                // Progress is logged to a file before and after the save, tagged with ToString's
                // slave and timing text.
                FileHelper.WriteToFile($"Size {_modbusValues.Count()} {this}", @"Save values", $"{ConnectionModel.Name}_{ConnectionModel}");
                // Depends on Repo and ConnectionModel having been set beforehand. The blob is
                // reset before the values are stored under the measurement's blob ID.
                var lve = new LiveValueCollection(_modbusValues, Repo);
                lve.ResetBlob();
                lve.SaveToRepo(MeasurementDate.BlobModel.ID);
                FileHelper.WriteToFile($"Size {_modbusValues.Count()} {this} completed", @"Save values", $"{ConnectionModel.Name}_{ConnectionModel}");
            });
        }

        IEnumerable<IModbusValue> GetModbusValueForDataUnit(ModbusDataUnit dataUnit)
        {
            foreach (var mv in _modbusValues)
            {
                // A value is matched only if it lies wholly within the unit's address range.
                if (mv.StartAddress >= dataUnit.StartAddress
                    && mv.EndAddress <= dataUnit.EndAddress)
                    yield return mv;
            }
        }

        public async Task SetAllDataAsync( IEnumerable<ModbusDataUnit> dataUnit)
        {
            // Because NextUnit increments after handing out a unit, _dataUnitIndex - 1 is the unit
            // taken last. For example, after three NextUnit calls it skips two and starts with the
            // third. Units are decoded one after another, so _response keeps their order.
            foreach (var unit in dataUnit.Skip(_dataUnitIndex > 0 ? _dataUnitIndex - 1 : 0 /*set to _dataUnitIndex - 1*/))
            {
                await SetReceivedDataAsync(unit);
            }
        }

        public Task SetReceivedDataAsync(ModbusDataUnit dataUnit)
        {
            return Task.Run(() =>
            {
                var values = GetModbusValueForDataUnit(dataUnit);
                var rawData = dataUnit.Data;
                // Each register is turned into bytes with BitConverter, which follows the
                // machine's byte order.
                _response.AddRange(rawData.SelectMany(data => BitConverter.GetBytes(data)));
                Parallel.ForEach(values, mv =>
                {
                    // Offset of the value inside the unit. With the unit at 100 and a value at 104
                    // of length 2, i is 4, at least 6 registers must be present, and registers 4
                    // and 5 are taken.
                    var i = mv.StartAddress - dataUnit.StartAddress;
                    // Values whose registers were not all returned are left unread.
                    if (rawData.Count >= i + mv.Length)
                    {
                        var data = rawData.Skip(i).Take(mv.Length);
                        switch (mv)
                        {
                            case FloatModbusValue _:
                            case Hex32ModbusValue _:
                            case Int32ModbusValue _:
                            case UInt32ModbusValue _:
                                // Multi-register values, and any type not listed, get their
                                // register order reversed before decoding; Int16 values keep their
                                // order.
                                data = data.Reverse();
                                break;
                            case Int16ModbusValue _:
                                break;
                            default:
                                data = data.Reverse();
                                break;

                        }
                        
                        mv.ReadValueFromList(data.ToList(), _requestDate, _responseDate);

                    }
                }
                );
            });
        }

        #region Dispose and clone
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The flag makes repeated Dispose calls do nothing. Afterwards the timer, units
                // and response buffer are null.
                if (!_disposed)
                {
                    _disposed = true;
                    if (_timeOutTimer != null)
                    {
                        _timeOutTimer.Stop();
                        _timeOutTimer = null;
                    }

                    if (_dataUnits != null)
                    {
                        _dataUnits.Clear();
                        _dataUnits = null;
                    }

                    if(_response != null)
                    {
                        _response.Clear();
                        _response = null;
                    }
                }
            }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public ModbusAddressHelper Clone()
        {
            // MemberwiseClone shares the data units, timer, callbacks and Repo with the original.
            // Only the value list, holding the same value objects, the response list and the
            // measurement date are copied.
            var clone = MemberwiseClone() as ModbusAddressHelper;
            HandleClone(clone);
            return clone;
        }

        public void HandleClone(ModbusAddressHelper modbusAddressHelper)
        {
            // Copies the list, not the value objects, so decoding in either copy updates the same
            // values.
            modbusAddressHelper._modbusValues = _modbusValues.ToList();
            modbusAddressHelper._response = _response?.ToList() ?? new List<byte>();
            modbusAddressHelper.MeasurementDate = MeasurementDate.Clone() as MeasurementDate;
            modbusAddressHelper.Repo = Repo;
        }
        #endregion


        /// <summary>
        /// The response time appears only after Received has been called. Times are printed with
        /// six fractional-second digits.
        /// </summary>
        public override string ToString() => _responseDate.HasValue ?
            $@"SID: {_slaveID}, Request: {_requestDate:HH:mm:ss,ffffff}, Response: {_responseDate:HH:mm:ss,ffffff}" :
            $@"SID: {_slaveID}, Request: {_requestDate:HH:mm:ss,ffffff}";

    }
}
