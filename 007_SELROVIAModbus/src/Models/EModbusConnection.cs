namespace SELROVIA.Modbus.Models
{
    public enum EModbusConnection
    {
        Serial,
        TCP
    }
}
