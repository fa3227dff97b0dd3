/*
 * Reads the measure program ID table and turns each 4-byte entry into a ControlsControl with its
 * number and availability. The read length comes from the status model's program count, and a
 * response whose length is not a multiple of 4 is dropped without raising an event. The model has
 * no blob form of its own: both its type ID and blob data calls throw.
 */
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DadexModels.Model.Commands
{
    public class MeasureProgramIDs : DadexDataModel
    {
        public MeasureProgramIDs(IBlobRepository repo)
            : base(CommandState.Read, Address.MeasureProgrammIDs, 0, repo)
        {
        }
        public DeviceStatusModel DeviceStatus { get; private set; }

        public Controls Controls { get; private set; }

        private static bool IsValidControlResponse(int count)
        {
            return count % 4 == 0;
        }

        protected override int GetTypeID()
        {
            throw new NotSupportedException();
        }

        public override byte[] GetBlobData()
        {
            throw new NotSupportedException();
        }


        public override void OnBlobSuccess(List<byte> response)
        {
            if (IsValidControlResponse(response.Count))
            {
                this.Controls = new Controls
                {
                    Control = new ControlsControl[response.Count / 4]
                };
                var counter = 0;
                // Each 4-byte slice is converted to a MeasureProgramId; for example, a 12-byte
                // response yields three controls, with the number as the ID string.
                for (int i = 0, l = 4; i + l <= response.Count; i += l)
                {
                    var measureProgram = (SELROVIA.DADEx.Types.MeasureProgramId)response.GetRange(i, l);

                    var ctrl = new ControlsControl()
                    {
                        Id = measureProgram.Id.ToString(),
                        Number = measureProgram.Id,
                        IsAvailable = measureProgram.IsAvailable
                    };
                    this.Controls.Control[counter++] = ctrl;
                }

                // Raised only after a valid response, and its argument carries both the status and
                // the new Controls, matching MeasureProgramStrings.OnMeasureProgramsIdsChanged.
                MeasureProgramIDsChanged?.Invoke(this);
            }
        }

        public void OnMeasureProgramsChanged(DeviceStatusModel deviceStatus)
        {
            this.DeviceStatus = deviceStatus;
            // Two 16-bit registers per program, because each entry is 4 bytes.
            this.ModbusLength = this.ToReceiveLength = 2 * this.DeviceStatus.CountMeasurePrograms;
            this.SendCommandInvoke();
        }

        public event Action<MeasureProgramIDs> MeasureProgramIDsChanged;
    }


}
