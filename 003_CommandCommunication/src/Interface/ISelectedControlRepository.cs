using CommandCommunication.SelectedControl;
using DatabaseClasses;
using System.Collections.Generic;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// Storage of the values chosen per control type and measure type, beside the measurement
    /// blobs.
    /// </summary>
    public interface ISelectedControlRepository : IBlobRepository
    {
        IEnumerable<SettingControlModel> GetTableRefWithTypIDAndIdentifier(int typID, int identifier);
    }
}
