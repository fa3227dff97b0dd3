/*
 * Checks the unit converters both ways. Convert gives a unit's display text, and ConvertBack turns
 * text back into the unit enum, falling back to the first unit for text that no unit shows. The
 * fact runs ConvertBothWays through WpfHost.Run.
 */
using System.Globalization;
using System.Threading.Tasks;
using ClientModels.Models;
using Xunit;

namespace VelvaNix.Tests.ClientModels
{
    public class UnitConverterTests
    {
        [Fact]
        public Task UnitsShowTheirTextAndAreReadBackFromIt() => WpfHost.Run(typeof(UnitConverterTests), nameof(ConvertBothWays));

        public static void ConvertBothWays()
        {
            var temperature = new TemperatureConverter();
            Assert.Equal("°F", temperature.Convert(EUnitConvertTemperature.Fahrenheit, typeof(string), null, CultureInfo.InvariantCulture));
            Assert.Equal(EUnitConvertDraft.inH2O, new DraftConverter().ConvertBack("inH2O", typeof(EUnitConvertDraft), null, CultureInfo.InvariantCulture));
            // A text no unit shows falls back to the first unit.
            Assert.Equal(EUnitConvertMassEnergy.mg_kWh, new MassEnergyConverter().ConvertBack("kg", typeof(EUnitConvertMassEnergy), null, CultureInfo.InvariantCulture));
        }
    }
}
