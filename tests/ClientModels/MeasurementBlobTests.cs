/*
 * Round-trips measurement values through their blob form. GetBlobModel writes the value with a
 * type id and a reference id, and OnBlobSuccess reads the bytes back into a fresh object. An unset
 * value writes no bytes and reads back as null.
 */
using System.Linq;
using ClientModels.Models.Measurement;
using Xunit;

namespace VelvaNix.Tests.ClientModels
{
    public class MeasurementBlobTests
    {
        [Fact]
        public void BoilerTemperatureIsWrittenToItsBlobAndReadBack()
        {
            // 42 goes into ReferenceId; TypeId 13 is what this measurement kind writes.
            var blob = new MeasurementTBoiler { Value = 65 }.GetBlobModel(42);
            Assert.Equal(13, blob.TypeId);
            Assert.Equal(42, blob.ReferenceId);

            var read = new MeasurementTBoiler { BlobModel = blob };
            read.OnBlobSuccess(blob.Data.ToList());
            Assert.Equal(65, read.Value);
            Assert.Equal("65", read.ToString());
        }

        [Fact]
        public void UnsetValuesStayUnsetThroughTheBlob()
        {
            // -1 counts as unset: it writes no bytes, and reading empty data leaves Value null,
            // shown as "---".
            var temperature = new MeasurementTBoiler { Value = -1 };
            Assert.Empty(temperature.GetBlobData());
            temperature.OnBlobSuccess(temperature.GetBlobData().ToList());
            Assert.Null(temperature.Value);
            Assert.Equal("---", temperature.ToString());

            var derivate = new MeasurementDerivate { Derivate = true };
            // Empty data clears a value set earlier: Derivate goes from true to null.
            derivate.OnBlobSuccess(new MeasurementDerivate().GetBlobData().ToList());
            Assert.Null(derivate.Derivate);
        }
    }
}
