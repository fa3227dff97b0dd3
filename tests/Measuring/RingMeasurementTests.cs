using System;
using System.Threading.Tasks;
using CommandCommunication.SelectedControl;
using SELROVIA.DADEx.Types;
using VelvaNix.Tests.App;
using Xunit;

namespace VelvaNix.Tests.Measuring
{
    /// <summary>
    /// The ring gap measurement (003's MeasRingControl), which a measurement of program 2 (ring
    /// gap) or 3 (draft) selects: ring and draft follow each other in one record.
    /// </summary>
    public class RingMeasurementTests
    {
        [Fact]
        public Task The_program_started_last_is_shown_while_it_measures() =>
            WpfHost.Run(typeof(RingMeasurement), nameof(RingMeasurement.The_program_started_last_is_shown_while_it_measures));
    }

    internal sealed class RingMeasurement
    {
        public async Task The_program_started_last_is_shown_while_it_measures()
        {
            var measurement = await StoredMeasurement.Load(StoredMeasurement.Save(null, new DateTime(2024, 4, 2, 10, 0, 0), new MeasureInfo32 { MeasureProgram = 2 }));
            var control = Assert.IsType<MeasRingControl>(measurement.SelectedControl);

            control.StartDeviceMeasuring(2);
            Assert.True(control.IsControlVisible && control.IsTextVisible);
            // The draft started while the ring runs ends the ring and is appended.
            control.StartDeviceMeasuring(3);
            Assert.Equal((ERingMeasureStatus.eMeasured, ERingMeasureStatus.eMeasuring), (control.StatusRing, control.StatusZug));
            Assert.True(control.AppendMeasurement);
            Assert.True(control.IsControlVisible && control.IsTextVisible);

            control.StopDeviceMeasuring();
            Assert.False(control.IsControlVisible);
            // The ring started after the draft has finished sets the draft back to not measured.
            control.StartDeviceMeasuring(2);
            Assert.Equal((ERingMeasureStatus.eMeasuring, ERingMeasureStatus.eNotMeasured), (control.StatusRing, control.StatusZug));
            Assert.True(control.IsControlVisible && control.IsTextVisible);
        }
    }
}
