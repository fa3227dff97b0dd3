/*
 * Chooses which values a Modbus selected-control shows by default: the table gets every value ID
 * from the container, in container order, and the graph gets only the first two.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using System.Collections.Generic;
using System.Linq;

namespace SELROVIA.Modbus.Models.Controls
{
  public class ModbusSelectedControl : BaseSelectedControl
  {
    public ModbusSelectedControl(IMeasurementContainer container, ISelectedControlRepository repo, string selectedValueUpdateToken, string controlsID) : base(container, repo, selectedValueUpdateToken, controlsID)
    {
    }

    protected override List<int> GetDefaultTableIDs() => Container.AllValues.Select(value => value.ValueID).ToList();
    protected override List<int> GetDefaultGraphIDs() => Container.AllValues.Select(value => value.ValueID).Take(2).ToList();
  }
}
