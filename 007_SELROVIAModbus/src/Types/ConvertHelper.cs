using Newtonsoft.Json;

namespace SELROVIA.Modbus.Types
{
    /// <summary>
    /// The conversion of a raw register value that a device description gives:
    /// value * Factor + Offset.
    /// </summary>
    public class ConvertHelper
    {
        public double Factor { get; set; } = 1;

        public double Offset { get; set; }

        [JsonIgnore]
        public OnConvert Converter => value => value * Factor + Offset;
    }
}
