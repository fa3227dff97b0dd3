/*
 * Reports a byte count as a uint decoded from the first four bytes of the device's reply, and
 * offers an empty payload when asked for blob data.
 */
using CommandCommunication.Model;
using CommandCommunication.Types;
using SELROVIA.Modbus.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SELROVIA.Modbus.Models.Values.Commands
{
    public class WrittenBytesCommand : ModbusValue<uint>
    {
        public override ObservableCollection<DateValue> ValueList { get; set; }

        public override ObservableCollection<DateValue> AverageList { get; set; }

        public WrittenBytesCommand(ModbusValueProperty prop) : base(prop.Address, prop.Length, prop.Name, prop.Unit, null) { }

        public override void OnBlobSuccess(List<byte> response)
        {
            // A null reply or one under four bytes stores 0; otherwise only the first four bytes
            // count, read in machine byte order.
            Value = response?.Count >= 4 ? BitConverter.ToUInt32(response.ToArray(), 0) : 0;
        }

        /// <summary>
        /// Array.Empty returns a shared zero-length array, so nothing is allocated per call.
        /// </summary>
        public override byte[] GetBlobData() => Array.Empty<byte>();

        public override string GetFormatedValue(double value) => throw new NotImplementedException();

        public override void MakeFormatedValue() => throw new NotImplementedException();

        public override void ResetValues(List<DateValue> values) => throw new NotImplementedException();

        protected override int GetTypeID() => throw new NotImplementedException();
    }
}
