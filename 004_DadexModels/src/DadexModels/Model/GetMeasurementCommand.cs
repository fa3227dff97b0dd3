/*
 * Requests one saved measurement by number. The payload carries the command code and the measure
 * number, and the reply is split into a 12-byte SavedMeasurement header and the remaining raw
 * data, both passed to GetMeasurementChanged.
 */
using CommandCommunication.Interface;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DadexModels.Model
{
    public class GetMeasurementCommand : CommandDadexModel
    {
        SavedMeasurement _measurement;
        List<byte> _measureData;

        public GetMeasurementCommand(int measureNo, IBlobRepository repo) : base(Commands.GetMeasurement, 4, repo)
        {
            MeasureNo = measureNo;
        }

        public int MeasureNo { get; set; }

        protected override IList<byte> GetPayloadBytes()
        {
            var bytes = new List<byte>();

            // This replaces the base payload, so the command code is written here again before the
            // number; together they fill the 4 registers.
            bytes.AddRange(BitConverter.GetBytes((uint)this.Command));
            bytes.AddRange(BitConverter.GetBytes(this.MeasureNo));

            return bytes;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Replies under 12 bytes are ignored and raise no event.
            if (response.Count >= 12)
            {
                _measurement =(SavedMeasurement)response.Take(12).ToArray();

                _measureData = response.Skip(12).ToList();

                GetMeasurementChanged?.Invoke(_measurement, _measureData);
            }
        }

        public event Action<SavedMeasurement, List<byte>> GetMeasurementChanged;
    }
}
