using System;

namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// The error word the device reports after a firmware-update step; any bit set is an error.
    /// </summary>
    [Flags]
    public enum Errors : uint
    {
        None = 0
    }
}
