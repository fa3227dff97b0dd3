using Analyser;
using CommandCommunication.Interface;
using DadexModels.Model.Commands;
using HIDCommandCommunication.Helper;
using System.Linq;
using System.Net;
using Xunit;

namespace VelvaNix.Tests.Transport
{
    /// <summary>
    /// 005's HID report framing on bytes alone (no HID device here): each output report goes to
    /// the analyser stand-in without its report ID, and its answer comes back behind report ID 0.
    /// </summary>
    public class HidFramingTests
    {
        [Fact]
        public void Busy_answer_asks_for_the_same_report_again_and_the_next_answer_completes_the_command()
        {
            using var analyser = new AnalyserStandIn(IPAddress.Parse("127.0.0.1"), 0, "VX-0002");
            analyser.AddMeasurement(new System.DateTime(2024, 3, 1), default, 0, new byte[0]);
            var command = new GetCountOfMeasurementsCommand(null);
            ICommandWithActions sent = null;
            command.SendCommand += c => sent = c;
            command.SendCommandInvoke();
            var helper = new HIDDataHelper(sent, 64);

            analyser.BusyFor(1);
            var report = helper.GetNextData().ToList();
            Assert.False(helper.IsResponseComplete(new byte[] { 0 }.Concat(analyser.Answer(report.Skip(1).ToArray())).ToList()));
            Assert.True(helper.IsBusy);

            Assert.Equal(report, helper.GetNextData());
            Assert.True(helper.IsResponseComplete(new byte[] { 0 }.Concat(analyser.Answer(report.Skip(1).ToArray())).ToList()));
            Assert.Equal(1, command.CountOfMeasurements);
            Assert.Equal(2, analyser.Requests);
        }
    }
}
