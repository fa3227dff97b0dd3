/*
 * Specializes ModbusValueCollection only by reporting type ID 204 from GetTypeID; the values and
 * blob repository pass straight to the base constructor.
 */
using DatabaseClasses;
using SELROVIA.Modbus.Interfaces;
using System.Collections.Generic;

namespace SELROVIA.Modbus
{
    /// <summary>
    /// Auflistung der Aneege StatusValue
    /// </summary>
    public class StatusValueCollection : ModbusValueCollection
    {
        public StatusValueCollection(IEnumerable<IModbusValue> values, IBlobRepository repo) : base(values, repo)
        {
        }

        protected override int GetTypeID()
        {
            return 204;
        }
    }
}
