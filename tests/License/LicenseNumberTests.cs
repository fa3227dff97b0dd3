/*
 * LicenseNumber holds two four-character hex parts and a check sum. It is valid when Crc equals
 * the sum of the four bytes the parts spell, as 01+02+03+04 = 0x0A shows. ToString gives the
 * dashed form only when valid and is empty otherwise. A part longer than four characters is
 * refused.
 */
using SELROVIA.License.Manager.Model;
using Xunit;

namespace VelvaNix.Tests.LicenseManager
{
    public class LicenseNumberTests
    {
        [Theory]
        [InlineData("0102", "0304", "000A", true)]  // 01+02+03+04 = 0x0A
        [InlineData("FFFF", "FFFF", "03FC", true)]  // 4 * 0xFF = 0x3FC
        [InlineData("0102", "0304", "000B", false)] // wrong check sum
        [InlineData("0102", "030", "0009", false)]  // a part is short
        public void TheCheckSumIsTheSumOfThePartBytes(string part1, string part2, string crc, bool valid)
        {
            var number = new LicenseNumber { Part1 = part1, Part2 = part2, Crc = crc };

            Assert.Equal(valid, number.LicenseNumberIsValid);
            Assert.Equal(valid ? $"{part1}-{part2}-{crc}" : string.Empty, number.ToString());
        }

        [Fact]
        public void APartLongerThanFourCharactersIsNotTaken()
        {
            var number = new LicenseNumber();
            Assert.False(number.IsLicenseNumberEntering);

            number.Part1 = "0102";
            // The five-character value is refused and "0102" stays; by then
            // IsLicenseNumberEntering is true.
            number.Part1 = "01020";

            Assert.Equal("0102", number.Part1);
            Assert.True(number.IsLicenseNumberEntering);
        }
    }
}
