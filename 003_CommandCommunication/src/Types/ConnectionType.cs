/*
 * How a device or measurement is reached; Bluetooth devices report eBt.
 */
namespace CommandCommunication.Types
{
    public enum ConnectionType
    {
        None,
        eBt,
        USB,
        Modbus,
        Mqtt,
        Remote,
        Saved
    }
}
