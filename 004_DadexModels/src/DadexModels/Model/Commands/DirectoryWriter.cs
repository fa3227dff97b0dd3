/*
 * Writes the list of measurement IDs to the device and checks the count the device reports back.
 * OnMeasurementIDsChanged builds the payload from each ID's MeasurementID part and starts the
 * write. OnBlobSuccess compares the returned count with IDsToWrite and, on a match, raises
 * WrittenIDsChanged for the measure values model. On a mismatch or a short reply, the same IDs are
 * resent while the error count stays below 5. ReadFromBlobData replays a stored ID list through
 * the same event.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DadexModels.Model.Commands
{
    public class DirectoryWriter : DadexDataModel
    {
        public DirectoryWriter(IBlobRepository repo)
            : base(CommandState.Write, Address.MeasureValues, 2, repo)
        {
        }

        /// <summary>
        /// Holds the pending write payload; it is cleared as soon as any response arrives.
        /// </summary>
        private List<byte> IDsForDirrectory { get; set; }

        public List<SELROVIA.DADEx.Types.MeasurementID32> IDsToWrite { get; set; }

        public uint CountWrittenIDs
        {
            get
            {
                return _countWrittenIDs;
            }
            set
            {
                this.Set(ref this._countWrittenIDs, value);
            }
        }

        protected override int GetTypeID()
        {
            return 10;
        }

        public override byte[] GetBlobData()
        {
            var blobData = new List<byte>();
            // The blob stores each ID's full 32-bit Data, unlike the payload, which carries only
            // the MeasurementID part.
            this.IDsToWrite.ForEach(id => blobData.AddRange(BitConverter.GetBytes(id.Data)));
            return blobData.ToArray();
        }

        protected override IList<byte> GetPayloadBytes() => this.IDsForDirrectory;

        protected override void ReadFromBlobData()
        {
            // Parsing is delegated to MeasurementIDsModel, so the stored blob uses its
            // 4-byte-per-ID layout.
            var m = new MeasurementIDsModel(this.Repo);
            m.OnBlobSuccess(new List<byte>(this.BlobModel.Data));
            this.IDsToWrite = new List<SELROVIA.DADEx.Types.MeasurementID32>();
            m.IDs.ForEach(id => this.IDsToWrite.Add(id));
            this.CountWrittenIDs = (uint)this.IDsToWrite.Count;
            WrittenIDsChanged?.Invoke(this);
        }


        public override void OnBlobSuccess(List<byte> response)
        {
            this.IDsForDirrectory = null;
            if (response.Count >= 4)
            {
                this.CountWrittenIDs = BitConverter.ToUInt32(response.ToArray(), 0);
                // The first 4 bytes of the reply are read as the number of IDs the device
                // accepted.
                if (this.CountWrittenIDs == this.IDsToWrite.Count)
                {
                    this._errorCount = 0;
                    _measurementIDs = null;

                    this.WrittenIDsChanged?.Invoke(this);
                }
                else
                {
                    this._errorCount++;
                    // The error count rises on each failed reply, so four resends happen before it
                    // reaches 5 and stops. Nothing resets it except a matching reply.
                    if (this._errorCount < 5 && this._measurementIDs != null)
                    {
                        this.OnMeasurementIDsChanged(this._measurementIDs);
                    }
                }
            }
            else
            {
                this._errorCount++;
                if (this._errorCount < 5 && this._measurementIDs != null)
                {
                    this.OnMeasurementIDsChanged(this._measurementIDs);
                }
            }
        }

        public void OnMeasurementIDsChanged(MeasurementIDsModel measurementIDs)
        {
            this._measurementIDs = measurementIDs;
            this.IDsForDirrectory = new List<byte>();
            this.IDsToWrite = new List<SELROVIA.DADEx.Types.MeasurementID32>();
            foreach (var idUint in this._measurementIDs.IDs)
            {
                this.IDsToWrite.Add(idUint);
                // Only the MeasurementID part is written to the device, as 4 bytes per ID.
                uint id = idUint.MeasurementID;
                this.IDsForDirrectory.AddRange(BitConverter.GetBytes(id));
            }
            // The reply is 2 registers (one 4-byte count), and the write length is bytes / 2; for
            // example, 3 IDs give 12 bytes and 6 registers.
            this.ToReceiveLength = 2;
            this.ModbusLength = this.IDsForDirrectory.Count / 2;
            this.SendCommandInvoke();
        }

        public event Action<DirectoryWriter> WrittenIDsChanged;
        private MeasurementIDsModel _measurementIDs;
        private uint _countWrittenIDs;
    }
}
