/*
 * Declares a delegate that maps one double value to another double.
 */
namespace SELROVIA.Modbus
{
    public delegate double OnConvert(double value);
}
