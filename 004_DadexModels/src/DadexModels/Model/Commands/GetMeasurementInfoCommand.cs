/*
 * Fetches the sixteen-byte SavedMeasurementInfo record for a measurement number and publishes it
 * through MeasurementInfoChanged.
 */
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetMeasurementInfoCommand : DadexModelCommand
    {
        private readonly int _measureNo;
        private SavedMeasurementInfo _measurementInfo;

        public GetMeasurementInfoCommand(int measureNo, IBlobRepository repo)
            : base(Commands.GetMeasurementInfo, 4, repo)
        {
            _measureNo = measureNo;
        }

        protected override IList<byte> GetPayloadBytes()
        {
            var ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes((uint)Command));
            ret.AddRange(BitConverter.GetBytes(_measureNo));
            return ret;
        }

        /// <summary>
        /// Only the first sixteen bytes are used and any extra bytes are ignored. A shorter reply
        /// reports null once and then removes every subscriber, so later replies on this instance
        /// reach nobody until handlers are attached again.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 16)
            {
                _measurementInfo = response.Take(16).ToArray();
                MeasurementInfoChanged?.Invoke(_measurementInfo);
            }
            else
            {
                MeasurementInfoChanged?.Invoke(null);
                MeasurementInfoChanged = null;
            }
        }

        public event Action<SavedMeasurementInfo?> MeasurementInfoChanged;
    }
}
