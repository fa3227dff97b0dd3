/*
 * Requests one stored measurement by its number and splits the reply into a twelve-byte
 * SavedMeasurement header and the trailing measurement data.
 */
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetMeasurementCommand : DadexModelCommand
    {
        private SavedMeasurement _measurement;
        private List<byte> _measureData;

        public GetMeasurementCommand(int measureNo, IBlobRepository repo)
            : base(Commands.GetMeasurement, 4, repo)
        {
            MeasureNo = measureNo;
        }

        public int MeasureNo { get; set; }

        /// <summary>
        /// The command code plus the measurement number make eight bytes, so the frame length is 4,
        /// which matches the length given to the base.
        /// </summary>
        protected override IList<byte> GetPayloadBytes()
        {
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes((uint)Command));
            ret.AddRange(BitConverter.GetBytes(MeasureNo));
            return ret;
        }

        /// <summary>
        /// The first twelve bytes convert to the header and the rest becomes the data. On a shorter
        /// reply the event still fires, with values from an earlier reply or the defaults if there
        /// was none.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 12)
            {
                _measurement = response.Take(12).ToArray();
                _measureData = response.Skip(12).ToList();
            }

            MeasurementChanged?.Invoke(_measurement, _measureData);
        }

        public event Action<SavedMeasurement, List<byte>> MeasurementChanged;
    }
}
