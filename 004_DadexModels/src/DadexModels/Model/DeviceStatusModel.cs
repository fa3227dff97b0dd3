/*
 * Reads a 4-register device status block, keeps the decoded DeviceStatus32 and exposes two counts
 * from it, each raising its own event only when its value changes. OnDeviceInfoReceived sends the
 * status read, so wiring it to DeviceInfoReceived makes the status read follow the device info
 * read.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;

namespace DadexModels.Model
{
    public class DeviceStatusModel : DadexDataModel
    { 
        public DeviceStatusModel(IBlobRepository repo) : base(CommandState.Read, Address.DeviceStatus, 4, repo)
        {
            
        } 

        public DeviceStatus32 DeviceStatus { get; private set; }

        int _countMeasureValue;
        public int CountMeasureValue {
            get
            {
                return _countMeasureValue;
            }

            set
            {
                if (Set(ref _countMeasureValue, value, nameof(CountMeasureValue)))
                    MeasureValuesChanged?.Invoke(this);
            }
        }

        int _countMeasurePrograms;
        public int CountMeasurePrograms
        {
            get
            {
                return _countMeasurePrograms;
            }

            set
            {
                if (Set(ref _countMeasurePrograms, value, nameof(CountMeasurePrograms)))
                    MeasureProgramsChanged?.Invoke(this);
            }
        }

        public event Action<DeviceStatusModel> MeasureValuesChanged;
        public event Action<DeviceStatusModel> MeasureProgramsChanged;

        public override void OnBlobSuccess(List<byte> response)
        {
            DeviceStatus = (DeviceStatus32)response.ToArray();

            // Setting the counts through their properties means MeasureValuesChanged and
            // MeasureProgramsChanged fire only for counts that differ from the previous read.
            CountMeasureValue = (int)DeviceStatus.CountMeasureValue;
            CountMeasurePrograms = (int)DeviceStatus.CountMeasureProgramms;
        }

        protected override int GetTypeID()
        {
            return (int)DBBlobTyp.DeviceStatus;
        }

        public override byte[] GetBlobData()
        {
            // Only the MSC1 field is stored, not the whole status block.
            return BitConverter.GetBytes(DeviceStatus.MSC1);
        }

        public void OnDeviceInfoReceived()
        {
            InvokeStartSend();
        }
    }
}
