// Stand-in for 32feet's class-of-device types (see InTheHand.csproj): the major device class a
// device announces, with the Bluetooth assigned numbers.
namespace InTheHand.Net.Bluetooth
{
    public enum MajorDeviceClass
    {
        Miscellaneous = 0x0000,
        Computer = 0x0100,
        Phone = 0x0200,
        AccessPoint = 0x0300,
        AudioVideo = 0x0400,
        Peripheral = 0x0500,
        Imaging = 0x0600,
        Wearable = 0x0700,
        Toy = 0x0800,
        Health = 0x0900,
        Uncategorized = 0x1F00
    }

    public class ClassOfDevice
    {
        public ClassOfDevice(MajorDeviceClass majorDevice)
        {
            MajorDevice = majorDevice;
        }

        public MajorDeviceClass MajorDevice { get; }
    }
}
