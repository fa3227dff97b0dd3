/*
 * Declares a parameterless delegate type that returns a double.
 */
namespace SELROVIA.Modbus
{
    public delegate double LogInterval();
}
