/*
 * Reads a block of device information from the given address into a DeviceInfo32, converting
 * between the struct and raw bytes in both directions. DeviceInfoReceived fires after every
 * response, even when the struct is not replaced.
 */
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DadexModels.Model.Commands
{
    public class DeviceInfoModel : DadexDataModel
    {
        public DeviceInfoModel(Address address, IBlobRepository repo)
            : base(CommandState.Read, address, 42, repo)
        {
        }

        protected override int GetTypeID()
        {
            return 8;
        }

        public DeviceInfo32 DeviceInfo
        {
            get
            {
                return this._deviceInfo;
            }
            private set
            {
                base.Set(ref this._deviceInfo, value);
            }
        }

        public override byte[] GetBlobData()
        {
            return this.DeviceInfo;
        }

        public override void OnBlobSuccess(List<byte> response)
        {
            // A response shorter than the struct's marshalled size leaves the previous DeviceInfo
            // in place.
            if (response.Count >= Marshal.SizeOf(this.DeviceInfo))
            {
                this.DeviceInfo = response.ToArray();
            }
            DeviceInfoReceived?.Invoke();
        }

        protected override void HandleCloned(BlobContainer clone)
        {
            base.HandleCloned(clone);
            (clone as DeviceInfoModel).DeviceInfo = DeviceInfo;
        }

        public event Action DeviceInfoReceived;
        private DeviceInfo32 _deviceInfo;
    }
}
