/*
 * Binds a uint-typed Modbus value to the register range, name and unit given by a
 * ModbusValueProperty; it adds no decoding or encoding of its own, and its value and average lists
 * start unassigned until a caller sets them.
 */
using System;
using System.Collections.Generic;
using CommandCommunication.Model;
using CommandCommunication.Types;
using SELROVIA.Modbus.Types;
using ClientModels.Models;
using DatabaseClasses;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace SELROVIA.Modbus.Models.Values.Commands
{
    internal class WriteFileContentCommand : ModbusValue<uint>
    {
        public override ObservableCollection<DateValue> ValueList { get; set; }

        public override ObservableCollection<DateValue> AverageList { get; set; }
        /// <summary>
        /// The base constructor gets no repository, so Repo is null, and Digits starts at 2.
        /// </summary>
        public WriteFileContentCommand(ModbusValueProperty prop) : base(prop.Address, prop.Length, prop.Name, prop.Unit, null) { }

        public override byte[] GetBlobData() => throw new NotImplementedException();

        public override string GetFormatedValue(double value) => throw new NotImplementedException();

        public override void MakeFormatedValue() => throw new NotImplementedException();

        public override void OnBlobSuccess(List<byte> response) => throw new NotImplementedException();

        public override void ResetValues(List<DateValue> values) => throw new NotImplementedException();

        protected override int GetTypeID() => throw new NotImplementedException();
    }
}
