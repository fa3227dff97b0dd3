/*
 * Reads the device status word and turns it into counters and flags whose changes raise events.
 * OnBlobSuccess parses a DeviceStatus32 and then assigns three properties. Each property raises
 * its event only when Set reports a change, so repeated identical responses stay silent. The
 * events carry this instance, matching the parameter of MeasurementIDsModel.OnMeasureValuesChanged
 * and MeasureProgramIDs.OnMeasureProgramsChanged. A multi-measurement request is only announced
 * after OnInitFinished has been called.
 */
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DadexModels.Model.Commands
{
    public class DeviceStatusModel : DadexDataModel
    {
        public DeviceStatusModel(IBlobRepository repo)
            : base(CommandState.Read, Address.DeviceStatus, 4, repo)
        {
        }

        public DeviceStatus32 DeviceStatus { get; private set; }

        public int CountMeasureValue
        {
            get
            {
                return _countMeasureValue;
            }
            set
            {
                if (Set(ref _countMeasureValue, value))
                {
                    this.MeasureValuesChanged?.Invoke(this);
                }
            }
        }

        public int CountMeasurePrograms
        {
            get
            {
                return _countMeasurePrograms;
            }
            set
            {
                if (Set(ref _countMeasurePrograms, value))
                {
                    this.MeasureProgramsChanged?.Invoke(this);
                }
            }
        }
        public bool RequestMultiMeasurement
        {
            get
            {
                return _requestMultiMeasurement;
            }
            set
            {
                // Fires only on a change to true after init has finished; a request that is
                // already pending when init finishes is not announced until the flag drops and
                // rises again.
                if (Set(ref _requestMultiMeasurement, value) && _requestMultiMeasurement && _initFinished)
                {
                    MultiMeasurementRequested?.Invoke(DeviceStatus.CountMultiMeasurements);
                }
            }
        }

        protected override int GetTypeID()
        {
            return 5;
        }

        public override byte[] GetBlobData()
        {
            // Only the MSC1 field of the status is stored as blob data.
            return BitConverter.GetBytes(DeviceStatus.MSC1);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            this.DeviceStatus = response.ToArray();
            this.CountMeasureValue = (int)this.DeviceStatus.CountMeasureValue;
            this.CountMeasurePrograms = (int)this.DeviceStatus.CountMeasurePrograms;
            this.RequestMultiMeasurement = this.DeviceStatus.RequestForDataTransfer;
        }

        public void OnDeviceInfoReceived()
        {
            // Starts the status read once device info has arrived, so the status is read after
            // device info.
            this.SendCommandInvoke();
        }

        public void OnInitFinished(DeviceStatusModel b)
        {
            _initFinished = true;
        }

        public event Action<DeviceStatusModel> MeasureValuesChanged;
        public event Action<DeviceStatusModel> MeasureProgramsChanged;
        public event Action<uint> MultiMeasurementRequested;

        private bool _initFinished;
        private int _countMeasureValue;
        private int _countMeasurePrograms;
        private bool _requestMultiMeasurement;
    }
}
