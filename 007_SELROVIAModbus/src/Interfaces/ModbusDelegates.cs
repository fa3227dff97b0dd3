using System.Collections.Generic;
using System.Threading.Tasks;

namespace SELROVIA.Modbus.Interfaces
{
    /// <summary>
    /// The next step of a firmware update after an error-free check; message tells how it went.
    /// </summary>
    public delegate void CheckNext(string message);

    /// <summary>
    /// Receives the raw response of a live-value read.
    /// </summary>
    public delegate Task LiveValuesReceived(List<byte> response);

    /// <summary>
    /// Saves the values of a finished read.
    /// </summary>
    public delegate Task SaveAsync();
}
