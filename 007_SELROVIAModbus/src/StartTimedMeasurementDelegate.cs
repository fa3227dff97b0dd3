using CommandCommunication.Interface;

namespace SELROVIA.Modbus
{
    /// <summary>
    /// Starts the timed measurement when true and stops it when false.
    /// </summary>
    public delegate void StartTimedMeasurement(bool start);
}
