/*
 * A measurement date whose stored type identifier is 200.
 */
using ClientModels.Models.Measurement;
using DatabaseClasses;

namespace SELROVIA.Modbus.Models
{
  public class ModbusDate : MeasurementDate
  {
    public ModbusDate(IBlobRepository repo) : base(repo)
    {
    }
    protected override int GetTypeID() => 200;
  }
}
