/*
 * Reads the list of measurement IDs, one 32-bit value per 4 bytes, and announces the parsed list.
 * OnMeasureValuesChanged sizes the read from the status model's value count and starts it.
 * DirectoryWriter also uses OnBlobSuccess to parse a stored blob.
 */
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DadexModels.Model.Commands
{
    public class MeasurementIDsModel : DadexDataModel
    {
        public MeasurementIDsModel(IBlobRepository repo)
            : base(CommandState.Read, Address.MeasurementIds, 0, repo)
        {
        }

        public List<MeasurementID32> IDs { get; set; }

        protected override int GetTypeID()
        {
            throw new NotSupportedException();
        }

        public override byte[] GetBlobData()
        {
            throw new NotSupportedException();
        }

        public void OnMeasureValuesChanged(DeviceStatusModel statusModel)
        {
            // Two 16-bit registers per ID; for example, 5 values give a length of 10.
            this.ModbusLength = this.ToReceiveLength = 2 * statusModel.CountMeasureValue;
            this.SendCommandInvoke();
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            this.IDs = new List<MeasurementID32>();
            // A trailing part shorter than 4 bytes is ignored; for example, 10 bytes yield 2 IDs.
            for (int i = 0, l = 4; i + l <= response.Count; i += l)
            {
                var id = new MeasurementID32()
                {
                    Data = BitConverter.ToUInt32(response.ToArray(), i)
                };
                this.IDs.Add(id);
            }
            MeasurementIDsChanged?.Invoke(this);
        }

        public event Action<MeasurementIDsModel> MeasurementIDsChanged;
    }
}
