/*
 * Each test builds a data-exchange command, catches with Sent the ICommandWithActions it raises
 * through SendCommand, and checks the command id and payload. It then feeds answers to that
 * command's OnSuccess and checks the decoded properties and raised events. Payloads are 32-bit
 * words: an address, a length in 16-bit words, a command code, then any arguments. The code alone
 * has length 2, and code plus one argument has length 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClientModels.Models;
using CommandCommunication.Interface;
using DadexModels.Model.Commands;
using SELROVIA.DADEx.Types;
using SELROVIA.Tools.Helpers;
using Xunit;

namespace VelvaNix.Tests.Dadex
{
    /// <summary>
    /// The data-exchange commands as the device connector sees them: the command each one hands to
    /// SendCommand, and what it makes of the answer given to that command's OnSuccess.
    /// </summary>
    public class DataExchangeCommandTests
    {
        /// <summary>
        /// Each call adds a handler that is never removed. Every handler writes only its own local,
        /// so calling Sent again on the same model still returns the newest command.
        /// </summary>
        internal static ICommandWithActions Sent(DadexDataModel model)
        {
            ICommandWithActions sent = null;
            model.SendCommand += c => sent = c;
            model.SendCommandInvoke();
            return sent;
        }

        /// <summary>Little-endian 32-bit words, as the device reads them.</summary>
        internal static List<byte> Words(params uint[] words) => words.SelectMany(BitConverter.GetBytes).ToList();

        [Fact]
        public void CountOfSitesAndOfMeasurementsAskTheCommandAddressAndReadTheCount()
        {
            var sites = new GetCountOfSitesCommand(null);
            var command = Sent(sites);
            // Words(0x1B58, 2, 1) is 12 bytes: 58 1B 00 00, 02 00 00 00, 01 00 00 00. The sites
            // count uses code 1 and the measurements count uses code 3.
            Assert.Equal(0x0402, command.CommandId);
            // Address, length in 16-bit words, command code.
            Assert.Equal(Words(0x1B58, 2, 1), command.Payload);
            // The event passes the command itself, so a listener can read CountOfSites from it.
            GetCountOfSitesCommand raised = null;
            sites.CountOfSitesChanged += s => raised = s;
            command.OnSuccess(Words(7));
            Assert.Same(sites, raised);
            Assert.Equal(7, sites.CountOfSites);

            var measurements = new GetCountOfMeasurementsCommand(null);
            command = Sent(measurements);
            Assert.Equal(Words(0x1B58, 2, 3), command.Payload);
            command.OnSuccess(Words(12));
            Assert.Equal(12, measurements.CountOfMeasurements);
        }

        [Fact]
        public void MeasurementByIndexCarriesTheIndexAndReadsDateProgramAndData()
        {
            // The index 5 follows code 0x0D as a fourth word, which is why the length is 4.
            var byIndex = new GetMultiMeasurementByIndexCommand(5, null);
            var command = Sent(byIndex);
            Assert.Equal(Words(0x1B58, 4, 0x0D, 5), command.Payload);

            var date = new DateTime(2024, 3, 1, 10, 30, 0);
            var answer = Words(Calendar.DateTimeToUInt32(date, Calendar.DateType.D1970));
            answer.AddRange(new byte[] { 1, 2, 3, 40 });   // program, fuel, O2 reference, purge limit
            answer.AddRange(BitConverter.GetBytes(20.9f));
            // The answer is a date word, four configuration bytes, then the float; everything
            // after the first 8 bytes becomes MeasureData.
            command.OnSuccess(answer);

            Assert.Equal(date, byIndex.Date);
            Assert.Equal(new byte[] { 1, 2, 3, 40 }, (byte[])byIndex.MCI);
            Assert.Equal((1, 2), ((int)byIndex.MCI.MeasureProgram, (int)byIndex.MCI.FuelNumber));
            Assert.Equal(20.9f, BitConverter.ToSingle(byIndex.MeasureData.ToArray(), 0));
        }

        [Fact]
        public void AStoredMeasurementAndItsDirectoryEntryDecodeTheirRecords()
        {
            var date = new DateTime(2023, 12, 24, 8, 0, 0);
            // The header is 12 bytes: a date word, program 2, fuel 1, two 255 bytes, and site
            // reference 42. Both commands below decode it the same way.
            var header = Words(Calendar.DateTimeToUInt32(date, Calendar.DateType.D1970));
            header.AddRange(new byte[] { 2, 1, 255, 255 });
            header.AddRange(Words(42));    // site reference

            var measurement = new GetMeasurementCommand(3, null);
            var command = Sent(measurement);
            Assert.Equal(Words(0x1B58, 4, 4, 3), command.Payload);
            SavedMeasurement saved = default;
            List<byte> data = null;
            measurement.MeasurementChanged += (m, d) => (saved, data) = (m, d);
            // GetMeasurement passes the decoded header and the bytes after it (here Words(99)) to
            // MeasurementChanged.
            command.OnSuccess(header.Concat(Words(99)).ToList());
            Assert.Equal((date, 2, 1, 42u), (saved.Date, (int)saved.MCI.MeasureProgram, (int)saved.MCI.FuelNumber, saved.SiteRef));
            Assert.Equal(Words(99), data);

            var info = new GetMeasurementInfoCommand(3, null);
            command = Sent(info);
            Assert.Equal(Words(0x1B58, 4, 9, 3), command.Payload);
            SavedMeasurementInfo? entry = null;
            info.MeasurementInfoChanged += e => entry = e;
            // The directory entry is the header plus one more word, read as MeasurementRef 77, so
            // an entry is 16 bytes.
            command.OnSuccess(header.Concat(Words(77)).ToList());
            Assert.Equal((date, 2, 42u, 77u), (entry.Value.Date, (int)entry.Value.MCI.MeasureProgram, entry.Value.References.SiteRef, entry.Value.References.MeasurementRef));
        }

        [Fact]
        public void NameOfSiteCarriesTheSiteNumberAndReadsIdAndName()
        {
            var name = new GetNameOfSiteCommand(2, null);
            var command = Sent(name);
            Assert.Equal(Words(0x1B58, 4, 2, 2), command.Payload);
            // The first word is the site ID, and the rest of the answer is the name text.
            command.OnSuccess(Words(42).Concat(Encoding.Default.GetBytes("Boiler room")).ToList());
            Assert.Equal(42u, name.SiteID);
            Assert.Equal("Boiler room", name.NameOfSite);
        }

        [Fact]
        public void TransferSiteSendsFiveLinesCutTo24BytesAndPaddedToWholeWords()
        {
            var transfer = new TransferSiteCommand(null)
            {
                Site = new SiteModel { SiteNo = "170", SiteName = "Boiler room of the north wing", FirstName = "Ann", LastName = "Lee", Street = "Main St", StreetNo = "5", PostalCode = "1234", City = "Town" }
            };
            var command = Sent(transfer);

            // The five lines are number, name, first and last name, street and number, postal code
            // and city. The name "Boiler room of the north wing" is cut to its first 24 bytes. The
            // text is 57 bytes, and 3 zero bytes pad it to 60. With the code word that makes 64
            // bytes, which is the length 32.
            var text = Encoding.Default.GetBytes("170\nBoiler room of the north\nAnn Lee\nMain St 5\n1234 Town\n");
            var expected = Words(0x1B58, 32, 5).Concat(text).Concat(new byte[3]).ToList();
            Assert.Equal(expected, command.Payload);

            // Each answer overwrites the flag: 1 sets it and 0 clears it.
            command.OnSuccess(Words(1));
            Assert.True(transfer.TransferedSuccessfully);
            command.OnSuccess(Words(0));
            Assert.False(transfer.TransferedSuccessfully);
        }

        [Fact]
        public void DeleteCommandsSendTheirCodeAndOnlyResultOneIsSuccess()
        {
            var commands = new DeleteCommand[] { new DeleteAllSitesCommand(null), new DeleteAllMeasurementsCommand(null), new DeleteSitesWithMeasurementsCommand(null) };
            // Delete all sites, all measurements, and sites with measurements use codes 6, 7 and
            // 8.
            Assert.Equal(new[] { Words(0x1B58, 2, 6), Words(0x1B58, 2, 7), Words(0x1B58, 2, 8) }, commands.Select(c => Sent(c).Payload));

            var delete = commands[1];
            var command = Sent(delete);
            DeleteCommand deleted = null;
            delete.Deleted += d => deleted = d;
            // Result 2 still raises Deleted, but DeletedSuccessfully stays false; only 1 counts as
            // success.
            command.OnSuccess(Words(2));
            Assert.Same(delete, deleted);
            Assert.False(delete.DeletedSuccessfully);
            command.OnSuccess(Words(1));
            Assert.True(delete.DeletedSuccessfully);
        }

        [Fact]
        public void AMalformedAnswerIsReportedAndNotDecoded()
        {
            // The last packet of a framed answer must be the packet count; packet 1 of 2 is an error.
            var info = new GetMeasurementInfoCommand(1, null);
            var command = Sent(info);
            Exception error = null;
            info.ErrorOccurred += e => error = e;
            // A framed answer goes in through AppendAnswer, and SendSuccess checks it; the error
            // arrives through ErrorOccurred.
            command.AppendAnswer(new byte[] { 0, 0, 0, 0, 1, 0, 2, 0 }.Concat(new byte[16]).ToList());
            command.SendSuccess();
            Assert.NotNull(error);

            // An entry shorter than its 16 bytes gives null, once.
            var calls = new List<SavedMeasurementInfo?>();
            info.MeasurementInfoChanged += e => calls.Add(e);
            command.OnSuccess(new List<byte>(new byte[10]));
            // The full-length answer adds no call, so the list holds only the null from the
            // 10-byte one.
            command.OnSuccess(new List<byte>(new byte[16]));
            Assert.Equal(new SavedMeasurementInfo?[] { null }, calls);
        }
    }
}
