/*
 * Asks the device how many measurements are stored and publishes the number through
 * CountOfMeasurementsChanged.
 */
using System;
using System.Collections.Generic;
using SELROVIA.DADEx.Types;
using DatabaseClasses;

namespace DadexModels.Model.Commands
{
    public class GetCountOfMeasurementsCommand : DadexModelCommand
    {
        public GetCountOfMeasurementsCommand(IBlobRepository repo)
            : base(Commands.CountOfMeasurements, 2, repo)
        {
        }

        public int CountOfMeasurements { get; set; }

        /// <summary>
        /// The count is read from the first four reply bytes as a signed integer. A shorter reply
        /// keeps the previous count but still raises the event.
        /// </summary>
        public override void OnBlobSuccess(List<byte> response)
        {
            if (response.Count >= 4)
            {
                CountOfMeasurements = BitConverter.ToInt32(response.ToArray(), 0);
            }

            CountOfMeasurementsChanged?.Invoke(this);
        }

        public event Action<GetCountOfMeasurementsCommand> CountOfMeasurementsChanged;
    }
}
