using System.Collections.Generic;
using System.Linq;

namespace MqttCommunication.Types
{
    /// <summary>
    /// The data of one message by register address: the first item belongs to the start register,
    /// each next item to the next register.
    /// </summary>
    public class IdValue<T>
    {
        public IdValue(List<T> registers, int startRegister)
        {
            AddressValueDictionary = registers
                .Select((value, index) => new { address = startRegister + index, value })
                .ToDictionary(register => register.address, register => register.value);
        }

        public Dictionary<int, T> AddressValueDictionary { get; }
    }
}
