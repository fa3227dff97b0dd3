/*
 * Requests a measurement by a reference value and returns it together with that reference, so
 * subscribers can match replies to requests.
 */
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetMeasurementFromRefCommand : DadexModelCommand
    {
        private SavedMeasurement _measurement;
        private List<byte> _measureData;

        public GetMeasurementFromRefCommand(uint measRef, IBlobRepository repo)
            : base(Commands.GetMeasurementFromRef, 4, repo)
        {
            MeasRef = measRef;
        }

        uint MeasRef { get; set; }

        /// <summary>
        /// The command code plus the four-byte reference make eight bytes, so the frame length is
        /// 4.
        /// </summary>
        protected override IList<byte> GetPayloadBytes()
        {
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes((uint)Command));
            ret.AddRange(BitConverter.GetBytes(MeasRef));
            return ret;
        }

        /// <summary>
        /// A reply under twelve bytes is reported as reference 0 with a null header and null data,
        /// which lets subscribers tell a failure from a result.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 12)
            {
                _measurement = response.Take(12).ToList();
                _measureData = response.Skip(12).ToList();

                MeasurementChanged?.Invoke(MeasRef, _measurement, _measureData);
            }
            else
            {
                MeasurementChanged?.Invoke(0, null, null);
            }
        }

        public event Action<uint, SavedMeasurement?, List<byte>> MeasurementChanged;
    }
}
