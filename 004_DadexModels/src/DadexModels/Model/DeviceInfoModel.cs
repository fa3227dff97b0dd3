/*
 * Reads the device information block from a caller-chosen address with a 42-register request,
 * converts the reply into a DeviceInfo32 and raises DeviceInfoReceived. The same value converted
 * back to bytes is its blob data.
 */
using CommandCommunication.Interface;
using CommandCommunication.SqliteBlobRepository;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DadexModels.Model
{
    public class DeviceInfoModel : DadexDataModel
    {
        public event Action DeviceInfoReceived;

        public DeviceInfoModel(Address address, IBlobRepository repo) : base(CommandState.Read, address, 42, repo)
        {
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // Replies shorter than the marshalled size of DeviceInfo are ignored, so the previous
            // value stays and no event fires.
            if (response.Count >= Marshal.SizeOf(DeviceInfo))
            {
                DeviceInfo = (DeviceInfo32)response.ToArray();
                DeviceInfoReceived?.Invoke();
            }
        }

        protected override int GetTypeID()
        {
            return (int)DBBlobTyp.DeviceInfo;
        }

        public override byte[] GetBlobData()
        {
            return (byte[])DeviceInfo;
        }

        DeviceInfo32 _deviceInfo;
        public DeviceInfo32 DeviceInfo {
            get
            {
                return _deviceInfo;
            }

            private set
            {
                Set(ref _deviceInfo, value, nameof(DeviceInfo));
            }
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            var o = (DeviceInfoModel)clone;
            // The clone receives the current DeviceInfo value directly, bypassing any change
            // handling in the private setter's caller.
            o.DeviceInfo = DeviceInfo;
        }
    }
}
