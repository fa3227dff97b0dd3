/*
 * Writes the list of measurement IDs the device should report to the measure values address and
 * checks the device's reply. OnMeasurementIDsChanged builds the payload and sends it.
 * OnBlobSuccess compares the count the device reports with the number of IDs, and either raises
 * WrittenIDsChanged or resends, up to four times. A stored ID list can be restored through
 * ReadFromBlobData, which raises the same event without contacting the device.
 */
using CommandCommunication.Interface;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using System;

using System.Collections.Generic;

namespace DadexModels.Model
{
    public class DirectoryWriter : DadexDataModel
    {
        public DirectoryWriter(IBlobRepository repo) : base(CommandState.Write, Address.MeasureValues,2, repo)
        {
        }

        public event Action<DirectoryWriter> WrittenIDsChanged;

        #region private
        MeasurementIDsModel MeasurementIDs { get; set; }

        public void OnMeasurementIDsChanged(MeasurementIDsModel measurementIDs)
        {
            MeasurementIDs = measurementIDs;
            this.IDsForDirrectory = new List<byte>();
            this.IDsToWrite = new List<MeasurementID32>();
            foreach (var id in MeasurementIDs.IDs)
            {
                this.IDsToWrite.Add(id);
                // Only the MeasurementID part of each ID goes into the payload, as a 4-byte value;
                // the full ID is kept in IDsToWrite.
                uint data = id.MeasurementID;
                this.IDsForDirrectory.AddRange(BitConverter.GetBytes(data));
            }
            ToReceiveLength = 2;
            // Two registers per ID, so 3 IDs give 12 bytes and a count of 6; the reply is a single
            // 4-byte count.
            ModbusLength = this.IDsForDirrectory.Count / 2;
            this.InvokeStartSend();
        }

        protected override IList<byte> GetPayloadBytes()
        {
            return this.IDsForDirrectory;
        }

        List<byte> IDsForDirrectory { get; set; }
        uint _countWrittenIDs;

        public override void OnBlobSuccess(List<byte> response)
        {
            // The payload is dropped before checking, so a resend rebuilds it from MeasurementIDs.
            this.IDsForDirrectory = null;
            if (response.Count >= 4)
            {
                CountWrittenIDs = BitConverter.ToUInt32(response.ToArray(), 0);
                // Success only when the device confirms exactly as many IDs as were sent.
                if(CountWrittenIDs == this.IDsToWrite.Count)
                {
                    this.ErrorCount = 0;
                    MeasurementIDs = null;
                    WrittenIDsChanged?.Invoke(this);
                }
                else
                {
                    // ErrorCount is reset only on success; resends happen while it stays below 5,
                    // so after the first send up to four more follow, and then the writer stops
                    // without raising an event.
                    ErrorCount++;
                    if(ErrorCount < 5 && MeasurementIDs != null)
                        OnMeasurementIDsChanged(MeasurementIDs);
                }
            }
            else {
                ErrorCount++;
                if(ErrorCount < 5 && MeasurementIDs != null)
                    OnMeasurementIDsChanged(MeasurementIDs);
            }
        }

        public uint CountWrittenIDs
        {
            get
            {
                return _countWrittenIDs;
            }

            set
            {
                Set(ref _countWrittenIDs, value, nameof(CountWrittenIDs));
            }
        }
        #endregion

        protected override int GetTypeID()
        {
            return (int)DBBlobTyp.IDsToWrite;
        }

        #region blob
        /// <summary>
        /// Counts every restored ID as written, so listeners rebuild just as after a confirmed
        /// write.
        /// </summary>
        protected override void ReadFromBlobData()
        {
            var model = new MeasurementIDsModel(Repo);
            model.OnBlobSuccess(new List<byte>(this.BlobModel.Data));
            this.IDsToWrite = new List<MeasurementID32>();
            model.IDs.ForEach(id=> {
                this.IDsToWrite.Add(id);
            });
            CountWrittenIDs = (uint)this.IDsToWrite.Count;
            WrittenIDsChanged?.Invoke(this);
        }

        public override byte[] GetBlobData()
        {
            var blobData = new List<byte>();
            this.IDsToWrite.ForEach(id=>
            {
                // Stores the full Data of each ID at 4 bytes apiece, which ReadFromBlobData parses
                // back through MeasurementIDsModel.
                blobData.AddRange(BitConverter.GetBytes(id.Data));
            });
            return blobData.ToArray();
        }

        public List<MeasurementID32> IDsToWrite { get; set; }
        #endregion
    }
}
