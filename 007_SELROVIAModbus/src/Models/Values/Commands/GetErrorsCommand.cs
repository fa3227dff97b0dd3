/*
 * Decodes the bytes read from the device into an Errors value, taking the register range, name and
 * unit from a ModbusValueProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandCommunication.Model;
using CommandCommunication.Types;
using SELROVIA.Modbus.Types;
using ClientModels.Models;
using DatabaseClasses;
using System.Collections.ObjectModel;

namespace SELROVIA.Modbus.Models.Values.Commands
{
    internal class GetErrorsCommand : ModbusValue<Errors>
    {
        public override ObservableCollection<DateValue> ValueList { get; set; }

        public override ObservableCollection<DateValue> AverageList { get; set; }

        public GetErrorsCommand(ModbusValueProperty prop) : base(prop.Address, prop.Length, prop.Name, prop.Unit, null) { }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Reads the first four bytes as a uint in machine byte order and casts it to Errors,
            // e.g. 01 00 00 00 gives 1 on a little-endian host; a null response or one under four
            // bytes gives 0, and bytes past the fourth are ignored.
            Value = (Errors)(response?.Count >= 4 ? BitConverter.ToUInt32(response.ToArray(), 0) : 0);
        }

        public override byte[] GetBlobData() => throw new NotImplementedException();

        public override string GetFormatedValue(double value) => throw new NotImplementedException();

        public override void MakeFormatedValue() => throw new NotImplementedException();

        public override void ResetValues(List<DateValue> values) => throw new NotImplementedException();

        protected override int GetTypeID() => throw new NotImplementedException();
    }
}
