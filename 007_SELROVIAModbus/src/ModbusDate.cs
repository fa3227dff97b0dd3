/*
 * A measurement date whose blobs are stored under type ID 200.
 */
using ClientModels;
using DatabaseClasses;

namespace SELROVIA.Modbus
{
    public class ModbusDate : MeasurementDate
    {
        public ModbusDate(IBlobRepository repo) : base(repo)
        {
        }

        protected override int GetTypeID() => 200;
    }
}
