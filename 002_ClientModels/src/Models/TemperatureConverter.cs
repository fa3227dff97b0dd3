/*
 * Enum value converter for EUnitConvertTemperature, with no members of its own.
 */
using Tools.Converter;

namespace ClientModels.Models
{
    public class TemperatureConverter : EnumValueConverter<EUnitConvertTemperature>
    {
        public TemperatureConverter()
        {
        }
    }
}
