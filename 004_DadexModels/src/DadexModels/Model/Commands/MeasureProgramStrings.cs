/*
 * Reads a 20-byte name for each measure program and writes it into the Controls that came from
 * MeasureProgramIDs. OnMeasureProgramsIdsChanged takes the status and controls, sizes the read and
 * starts it. OnBlobSuccess decodes each 20-byte slice into the matching control's Name.
 * GetBlobData writes the names back as NUL-padded 20-character strings.
 */
using CommandCommunication.SelectedControl;
using DatabaseClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DadexModels.Model.Commands
{
    public class MeasureProgramStrings : DadexDataModel
    {
        public MeasureProgramStrings(IBlobRepository repo)
            : base(CommandState.Read, Address.MeasureProgrammStrings, 0, repo)
        {
        }
        public event Action<DeviceStatusModel> MeasureProgramStringsChanged;
        public event Action<Controls> ControlsChanged;

        public DeviceStatusModel DeviceStatus { get; private set; }

        public Controls Controls { get; private set; }

        protected override int GetTypeID()
        {
            throw new NotSupportedException();
        }

        public override byte[] GetBlobData()
        {
            var blobData = new List<byte>();
            foreach (var ctl in this.Controls.Control)
            {
                var newString = ctl.Name.PadRight(20, '\0');
                blobData.AddRange(Encoding.Default.GetBytes(newString));
            }
            return blobData.ToArray();
        }

        public void OnMeasureProgramsIdsChanged(MeasureProgramIDs measureProgramIDs)
        {
            this.DeviceStatus = measureProgramIDs.DeviceStatus;
            this.Controls = measureProgramIDs.Controls;
            // Ten 16-bit registers give the 20 bytes per name; for example, 3 programs give 30
            // registers and 60 bytes.
            this.ModbusLength = this.ToReceiveLength = this.DeviceStatus.CountMeasurePrograms * 2 * 5;
            this.SendCommandInvoke();
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // With no Controls the comparison is false, so no names change. A response longer than
            // 20 bytes per control is also skipped, yet MeasureProgramStringsChanged below still
            // fires in every case.
            if (response.Count <= this.Controls?.Control?.Length * 20)
            {
                var counter = 0;
                for (int i = 0, l = 20; i + l <= response.Count; i += l)
                {
                    // Decoded with the system default encoding, then trailing NUL padding and
                    // whitespace are stripped.
                    this.Controls.Control[counter++].Name = Encoding.Default.GetString(response.GetRange(i, l).ToArray()).Trim('\0').Trim();
                }
                this.ControlsChanged?.Invoke(this.Controls);
            }
            MeasureProgramStringsChanged?.Invoke(this.DeviceStatus);
        }

    }
}
