/*
 * Register addresses for the device's data blocks; MessInfoModel passes MeasurementInfo to its
 * base as the address it reads and writes.
 */
namespace DadexModels.Model.Commands
{
    public enum Address : uint
    {
        DeviceInfo1 = 0x0708,

        MeasurementInfo = 0x0732,// MeasureInfo

        DeviceStatus = 0x0734,

        DeviceStatus2 = 0x0736,

        DeviceInfo2 = 0x076C,

        DeviceInfo3 = 0x0796,

        MeasurementIds = 0x07D0,

        MeasureValues = 0x0BB8,

        Adjustment = 0x1770,

        Commands = 0x1B58,

        MeasureProgrammIDs = 0x1F40,

        MeasureProgrammStrings = 0x2328
    }
}
