using SELROVIA.Modbus.Abstract;

namespace SELROVIA.Modbus
{
    /// <summary>
    /// Supplies the log interval when asked.
    /// </summary>
    public delegate double GetLogIntervalDelegate();
}
