using SELROVIA.Tools.Helpers;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SELROVIA.DADEx.Types
{
    /// <summary>
    /// The device's identity, 42 registers (84 bytes): MIN as 20 ASCII bytes, then UnitType,
    /// Softwareversion, Country and DadexVersion as 4-byte words; the rest is reserved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceInfo32
    {
        public const int Size = 84;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Size)]
        private byte[] _data;

        private byte[] Data => _data ?? new byte[Size];

        public DeviceMin MIN => new DeviceMin(Encoding.ASCII.GetString(Data, 0, 20).TrimEnd('\0'));

        public uint UnitType => BitConverter.ToUInt32(Data, 20);

        public SoftwareVersion Softwareversion => new SoftwareVersion(BitConverter.ToUInt32(Data, 24));

        public CountryCodeType Country => (CountryCodeType)BitConverter.ToInt32(Data, 28);

        public DadexVersion DadexVersion => new DadexVersion(BitConverter.ToUInt32(Data, 32));

        public static implicit operator DeviceInfo32(byte[] bytes)
        {
            var data = new byte[Size];
            Array.Copy(bytes, data, Math.Min(bytes.Length, Size));
            return new DeviceInfo32 { _data = data };
        }

        public static implicit operator byte[](DeviceInfo32 info) => (byte[])info.Data.Clone();
    }

    /// <summary>
    /// The device's serial text.
    /// </summary>
    public struct DeviceMin
    {
        public DeviceMin(string serial) => Serial = serial;

        public string Serial { get; }

        public override string ToString() => Serial;
    }

    /// <summary>
    /// Firmware version in the low word; bit 16 marks the Swiss firmware line.
    /// </summary>
    public struct SoftwareVersion
    {
        private readonly uint _data;

        public SoftwareVersion(uint data) => _data = data;

        public ushort Version => (ushort)(_data & 0xFFFF);

        public bool IsSwiss => (_data & 0x10000) != 0;

        public static implicit operator ushort(SoftwareVersion version) => version.Version;

        public override string ToString() => Version.ToString();
    }

    /// <summary>
    /// Version of the device's data exchange protocol; from version 2 on the device stores sites
    /// and measurements.
    /// </summary>
    public struct DadexVersion
    {
        public DadexVersion(uint version) => Version = version;

        public uint Version { get; }

        public bool IsDatastorageSupported => Version >= 2;

        public override string ToString() => Version.ToString();
    }
}
