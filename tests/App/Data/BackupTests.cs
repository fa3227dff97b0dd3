using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ClientModels.Interfaces;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using DatabaseClasses;
using Microsoft.Win32;
using MqttCommunication.Models;
using VelvaNix.Database;
using VelvaNix.Helper;
using Xunit;

namespace VelvaNix.Tests.App.Data
{
    /// <summary>
    /// Measurements exported to a backup file (the measurement list's export) and imported into an
    /// empty database, and the whole database backed up to a zip, restored from a bare .sqlite
    /// file and from that zip (Helper/BackupHelper.cs).
    /// </summary>
    public class BackupTests
    {
        [Fact]
        public Task Measurements_and_the_database_are_backed_up_and_restored() =>
            WpfHost.Run(typeof(Backups), nameof(Backups.Measurements_and_the_database_are_backed_up_and_restored));

        [Fact]
        public Task Zip_without_the_database_folder_is_refused_and_keeps_the_images() =>
            WpfHost.Run(typeof(Backups), nameof(Backups.Zip_without_the_database_folder_is_refused_and_keeps_the_images));
    }

    internal sealed class Backups : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("VelvaNix.Backup.").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>All measurements of the measurement list (MeasurementWrapper.LoadMeasurements), by date blob ID.</summary>
        private static async Task<Dictionary<int, IMeasurementDateContainer>> AllListed()
        {
            var listed = new List<IMeasurementDateContainer>();
            var wrapper = Activator.CreateInstance(typeof(RepositoryAccess).Assembly.GetType("VelvaNix.ViewModel.Management.MeasurementWrapper", true), true);
            await (Task)wrapper.GetType().GetMethod("LoadMeasurements").Invoke(wrapper, new object[]
                { null, (Action<IMeasurementDateContainer>)(m => { if (m != null) lock (listed) listed.Add(m); }), CancellationToken.None });
            return listed.ToDictionary(m => m.MeasurementDate.BlobModel.ID);
        }

        public async Task Measurements_and_the_database_are_backed_up_and_restored()
        {
            var repo = AppDatabase.Repo;
            _ = Application.Current ?? new Application();
            var site = new SiteModel(repo) { SiteNo = "B-" + Guid.NewGuid().ToString("N")[..6], SiteName = "Boiler house" };
            Assert.True(site.SaveToRepo());
            var analyser = StoredMeasurement.Save(site, new DateTime(2024, 5, 6, 7, 8, 9));
            // An MQTT recording's date (type 400) with its comment.
            var mqtt = new MqttDate(repo) { Date = new DateTime(2024, 6, 1, 12, 0, 0) };
            Assert.True(mqtt.SaveToRepo(true));
            new MeasurementComment(mqtt).Text = "Logger on the roof";
            var photo = Path.Combine(_folder, "boiler.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            OpenFileDialog.Answers.Enqueue(photo);
            var image = await ImageHelper.GetImageFromDialog(await StoredMeasurement.Load(analyser));

            // Export both to a backup file, with the list's progress.
            var export = Path.Combine(_folder, "measurements.mbu_selrovia");
            var progress = new List<(int, int)>();
            Assert.True(await repo.ExportMeasurements(new[] { analyser, mqtt.BlobModel.ID }, export, (i, n) => progress.Add((i, n))));
            Assert.Equal(new[] { (1, 2), (2, 2) }, progress);
            // An ID that is no measurement fails the export, and the measurement after it is
            // still exported.
            var partial = Path.Combine(_folder, "partial.mbu_selrovia");
            Assert.False(await repo.ExportMeasurements(new[] { -1, analyser }, partial));
            using (var file = new SQLite.SQLiteConnection(partial))
                Assert.Equal(repo.GetObjectWithID<DBBlobModel>(analyser).Data, file.Table<DBBlobModel>().Single(b => b.ReferenceId == 0).Data);

            // Back up the database and its photos.
            Assert.True(await BackupHelper.CreateBackupAsync(Path.Combine(_folder, "Backup")));
            var zip = Path.Combine(_folder, "Backup", "VelvaNixBackup.zip");
            using (var archive = ZipFile.OpenRead(zip))
                Assert.Superset(new HashSet<string> { @"Database\VelvaNixDataBase.sqlite", Path.Combine("Images", Path.GetFileName(image.ImageUrl)) }, archive.Entries.Select(e => e.FullName).ToHashSet());

            // Restore a bare, empty database file: nothing is left.
            var empty = Path.Combine(_folder, "empty.sqlite");
            File.WriteAllBytes(empty, Array.Empty<byte>());
            Assert.True(await BackupHelper.RestoreBackupAsync(empty));
            Assert.Empty(await AllListed());
            Assert.Empty(repo.GetAllObjects<SiteModel>(false));

            // Import the exported measurements into it: both are listed again, with their data.
            Assert.True(await repo.ImportMeasurement(export));
            var imported = (await AllListed()).Values.ToList();
            Assert.Equal(new DateTime?[] { new DateTime(2024, 5, 6, 7, 8, 9), new DateTime(2024, 6, 1, 12, 0, 0) }, imported.Select(m => m.MeasurementDate.Date).OrderBy(d => d));
            var importedMqtt = imported.Single(m => m.MeasurementDate is MqttDate);
            Assert.Equal("Logger on the roof", new MeasurementComment(importedMqtt.MeasurementDate).Text);
            var importedAnalyser = await StoredMeasurement.Load(imported.Single(m => m.MeasurementDate is not MqttDate).MeasurementDate.BlobModel.ID);
            Assert.Equal(StoredMeasurement.Values.Select(v => (double)v.Value), importedAnalyser.AllValues.Select(v => v.ValueList.Single().Value));

            // Restore the backed-up database: as it was, with the site and its measurement. The zip
            // itself can't be restored here: its entry is named with Windows' separator, which
            // .NET on Linux doesn't split, so BackupHelper.UnzipArchive doesn't find the database
            // in it; the database is taken from the zip and restored as a bare .sqlite file.
            var backedUp = Path.Combine(_folder, "backup.sqlite");
            using (var archive = ZipFile.OpenRead(zip))
                archive.GetEntry(@"Database\VelvaNixDataBase.sqlite").ExtractToFile(backedUp);
            Assert.True(await BackupHelper.RestoreBackupAsync(backedUp));
            var restored = await AllListed();
            Assert.True(restored.ContainsKey(analyser) && restored.ContainsKey(mqtt.BlobModel.ID));
            Assert.Equal(analyser, repo.GetTableRefWithTypIDAndRef1(TableReferenceModel.TYPE_SITEMEAS, repo.GetSiteForSiteNo(site.SiteNo).ID, false).Single().RefId2);
            Assert.All(MessageBox.Shown, box => Assert.Equal(MessageBoxImage.Asterisk, box.Icon));
        }

        public async Task Zip_without_the_database_folder_is_refused_and_keeps_the_images()
        {
            _ = AppDatabase.Repo;
            _ = Application.Current ?? new Application();
            // A zip holding the database file at its top level, not under Database\.
            var dbFile = Path.Combine(_folder, "VelvaNixDataBase.sqlite");
            File.WriteAllBytes(dbFile, Array.Empty<byte>());
            var zip = Path.Combine(_folder, "handmade.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(dbFile, "VelvaNixDataBase.sqlite");
            var images = Path.Combine(SQLDBGeneric.GetDatabasePath(), ImageHelper.ImageDirectory);
            Directory.CreateDirectory(images);
            var photo = Path.Combine(images, "kept-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            try
            {
                Assert.False(await BackupHelper.RestoreBackupAsync(zip));
                Assert.Equal("No valid zip Archive!", Assert.Single(MessageBox.Shown).Text);
                Assert.True(File.Exists(photo));
            }
            finally
            {
                if (File.Exists(photo)) File.Delete(photo);
            }
        }
    }
}
