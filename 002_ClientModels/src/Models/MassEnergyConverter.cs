/*
 * Enum value converter for EUnitConvertMassEnergy, with no members of its own.
 */
using Tools.Converter;

namespace ClientModels.Models
{
    public class MassEnergyConverter : EnumValueConverter<EUnitConvertMassEnergy>
    {
        public MassEnergyConverter()
        {
        }
    }
}
