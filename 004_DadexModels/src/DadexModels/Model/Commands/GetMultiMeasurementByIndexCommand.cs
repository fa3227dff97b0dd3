/*
 * Requests one entry of the multi-measurement list by index and exposes the decoded date,
 * MeasureInfo32 and data as properties before raising MeasurementChanged.
 */
using SELROVIA.DADEx.Types;
using SELROVIA.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetMultiMeasurementByIndexCommand : DadexModelCommand
    {
        public GetMultiMeasurementByIndexCommand(uint index, IBlobRepository repo)
            : base(Commands.GetMultiMeasurements, 4, repo)
        {
            Index = index;
        }

        public uint Index { get; }

        public DateTime Date { get; private set; }
        public MeasureInfo32 MCI { get; private set; }
        public IEnumerable<byte> MeasureData { get; private set; }

        protected override IList<byte> GetPayloadBytes()
        {
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes((uint)Command));
            ret.AddRange(BitConverter.GetBytes(Index));
            return ret;
        }

        /// <summary>
        /// Reply layout: bytes 0–3 hold the date, converted from an unsigned value with the D1970
        /// calendar base; bytes 4–7 hold MCI; the rest is data. MeasureData is a deferred Skip over
        /// the reply list, so it reads that list when enumerated and does not copy it. A shorter
        /// reply keeps the earlier values and still raises the event.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 12)
            {
                Date = Calendar.UInt32ToDateTime(
                    BitConverter.ToUInt32(response.ToArray(), 0),
                    Calendar.DateType.D1970);
                MCI = response.Skip(4).Take(4).ToList();
                MeasureData = response.Skip(8);
            }

            MeasurementChanged?.Invoke(this);
        }

        public event Action<GetMultiMeasurementByIndexCommand> MeasurementChanged;
    }
}
