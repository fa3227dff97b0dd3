using Newtonsoft.Json;

namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// One flag of a status word: the bits under Mask.
    /// </summary>
    public class Status
    {
        public string Name { get; set; }

        public int Mask { get; set; }

        [JsonIgnore]
        public int Value { get; private set; }

        /// <summary>
        /// Takes the flag's bits from the status word; true when they changed.
        /// </summary>
        public bool Set(int statusWord)
        {
            var value = statusWord & Mask;
            if (value == Value)
                return false;
            Value = value;
            return true;
        }

        public override string ToString() => Name;
    }
}
