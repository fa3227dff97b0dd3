/*
 * Packs a sequence of Modbus values into contiguous register blocks for one slave, then unpacks
 * each block's reply into those values. The constructor builds the blocks in one pass, comparing
 * each value only with the last block, so the grouping follows input order. A reader pulls blocks
 * with GetNext until IsFinished and passes each filled block to SetReceivedData. It then calls
 * SetIsFinished to raise OnSuccess.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus
{
    public class ModbusAddressHelper
    {
        private readonly IEnumerable<IModbusValue> _modbusValues;
        private readonly int _slaveID;

        private List<ModbusDataUnit> _dataUnits;
        private int _dataUnitIndex;

        public Action OnSuccess { get; set; }
        public Action<Exception> OnError { get; set; }

        public ModbusAddressHelper(IEnumerable<IModbusValue> modbusValues, int slaveID)
        {
            _modbusValues = modbusValues;
            _slaveID = slaveID;

            MakeDataUnits();
        }

        /// <summary>
        /// A block grows only while its new length stays below 60 registers.
        /// </summary>
        private static readonly int _maxLength = 60;

        /// <summary>
        /// The gap after the block's end plus the value's length. Example: a block at 0 with length
        /// 4 and a value at 6 with length 2 gives 6 - 4 + 2 = 4, so the block grows to 8 and covers
        /// 0 to 7.
        /// </summary>
        private int GetLengthToAdd(ModbusDataUnit du, IModbusValue value)
        {
            return value.StartAddress - (du.StartAddress + du.Lenght) + value.Length;
        }

        private void AddEntries(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                du.Lenght += GetLengthToAdd(du, value);
            }
        }

        private void InitModbusData(IModbusValue value)
        {
            var du = new ModbusDataUnit(_slaveID, value.StartAddress, value.Length);
            _dataUnits.Add(du);
        }

        /// <summary>
        /// A value lying entirely inside the last block is read with it and needs no growth.
        /// </summary>
        private bool IsAddressAndLengthInActualRange(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                return value.StartAddress >= du.StartAddress
                    && value.StartAddress + value.Length <= du.StartAddress + du.Lenght;
            }
            else
                return false;
        }

        /// <summary>
        /// Example: a block at 0 with length 56 and a value at 58 with length 2 needs 4 more
        /// registers. Since 56 + 4 = 60 is not below the cap, a new block is started.
        /// </summary>
        private bool CanAddAddressAndLenght(IModbusValue value)
        {
            if (_dataUnits.Count > 0)
            {
                var du = _dataUnits.Last();
                return value.StartAddress > du.StartAddress
                    && du.Lenght + GetLengthToAdd(du, value) < _maxLength;
            }
            else
                return false;
        }

        private void MakeDataUnits()
        {
            _dataUnits = new List<ModbusDataUnit>();
            _dataUnitIndex = 0;

            foreach (var value in _modbusValues)
            {
                if (_dataUnits.Count < 1)
                {
                    InitModbusData(value);
                }
                else
                {
                    if (IsAddressAndLengthInActualRange(value))
                    {
                        continue;
                    }

                    if (CanAddAddressAndLenght(value))
                    {
                        AddEntries(value);
                    }
                    else
                    {
                        InitModbusData(value);
                    }
                }
            }
        }

        public bool IsFinished()
        {
            return _dataUnitIndex >= _dataUnits.Count;
        }

        public void SetIsFinished()
        {
            OnSuccess?.Invoke();
        }

        /// <summary>
        /// Advances the cursor, which has no way to rewind. Returns null once every block has been
        /// handed out.
        /// </summary>
        public ModbusDataUnit GetNext()
        {
            if (!IsFinished())
            {
                var dataUnit = _dataUnits[_dataUnitIndex];
                _dataUnitIndex++;

                return dataUnit;
            }

            return null;
        }

        private List<IModbusValue> GetModbusValueForDataUnit(ModbusDataUnit dataUnit)
        {
            var dataValueCollection = new List<IModbusValue>();

            foreach (var dv in _modbusValues)
            {
                if (dv.StartAddress >= dataUnit.StartAddress
                    && dv.StartAddress + dv.Length <= dataUnit.StartAddress + dataUnit.Lenght)
                {
                    dataValueCollection.Add(dv);
                }
            }

            return dataValueCollection;
        }

        /// <summary>
        /// Each value covered by the block gets the slice at its offset. For example, a value at 14
        /// with length 2 in a block at 10 reads Data[4..5]. Values whose slice runs past the
        /// received data are skipped. Float slices are reversed before ReadValueFromList.
        /// </summary>
        public void SetReceivedData(ModbusDataUnit dataUnit)
        {
            var values = GetModbusValueForDataUnit(dataUnit);
            var data = dataUnit.Data;

            ModbusTimeSyncer.Instance.ResetTime();

            foreach (var value in values)
            {
                var start = value.StartAddress - dataUnit.StartAddress;

                if (data.Count < start + value.Length)
                    continue;

                var range = data.GetRange(start, value.Length);

                if (value is FloatModbusValue)
                {
                    range.Reverse();
                }

                value.ReadValueFromList(range);
            }
        }

    }
}
