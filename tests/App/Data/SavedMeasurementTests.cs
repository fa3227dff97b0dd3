using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ClientModels.Interfaces;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using DatabaseClasses;
using Microsoft.Win32;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.ViewModel.SubViewModel;
using Xunit;

namespace VelvaNix.Tests.App.Data
{
    /// <summary>
    /// A stored analyser measurement (tests/App/StoredMeasurement.cs: as the download stores it) in
    /// the measurement list of its site, loaded with its values and statistics, commented, given a
    /// photo, and deleted as the list deletes it. The list's loader is MeasurementListViewModel's
    /// MeasurementWrapper (the view model itself starts ViewModelLocator, which can't be made here).
    /// </summary>
    public class SavedMeasurementTests
    {
        [Fact]
        public Task Stored_measurement_is_listed_loaded_commented_photographed_and_deleted() =>
            WpfHost.Run(typeof(SavedMeasurement), nameof(SavedMeasurement.Stored_measurement_is_listed_loaded_commented_photographed_and_deleted));
    }

    internal sealed class SavedMeasurement : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("VelvaNix.Photo.").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>The measurement list of a site (MeasurementWrapper.LoadMeasurementsForSite).</summary>
        private static List<IMeasurementDateContainer> ListFor(SiteModel site)
        {
            var listed = new List<IMeasurementDateContainer>();
            var wrapper = Activator.CreateInstance(typeof(RepositoryAccess).Assembly.GetType("VelvaNix.ViewModel.Management.MeasurementWrapper", true), true);
            wrapper.GetType().GetMethod("LoadMeasurementsForSite").Invoke(wrapper, new object[]
                { null, (Action<IMeasurementDateContainer>)(m => { if (m != null) listed.Add(m); }), site, CancellationToken.None });
            return listed;
        }

        public async Task Stored_measurement_is_listed_loaded_commented_photographed_and_deleted()
        {
            var repo = AppDatabase.Repo;
            var site = new SiteModel(repo) { SiteNo = "M-" + Guid.NewGuid().ToString("N")[..6], SiteName = "Boiler house" };
            Assert.True(site.SaveToRepo());
            var date = new DateTime(2024, 5, 6, 7, 8, 9);
            var id = StoredMeasurement.Save(site, date);

            var listed = Assert.Single(ListFor(site));
            Assert.Equal((id, date), (listed.MeasurementDate.BlobModel.ID, listed.MeasurementDate.Date));
            // Its site reference keeps it out of "Not assigned protocols" (MeasurementWrapper.LoadMeasurementsNotAssigned).
            Assert.Equal(site.ID, repo.GetTableRefWithTypIDAndRef2s(TableReferenceModel.TYPE_SITEMEAS, new[] { id }, true).Single().RefId1);

            // Loaded with its values; the statistics follow the loaded values.
            var statistics = new StatisticsViewModel();
            var measurement = await StoredMeasurement.Load(id);
            Assert.Equal(StoredMeasurement.Values.Select(v => (double)v.Value), measurement.AllValues.Select(v => v.ValueList.Single().Value));
            Assert.Equal((2, 1, date), (statistics.CountMeasureValues, statistics.CountMeasurements, statistics.FirstDate));

            // A comment, as the comment box sets it, is kept with the measurement.
            measurement.Comment.Text = "Burner nozzle cleaned";
            Assert.Equal("Burner nozzle cleaned", new MeasurementComment(listed.MeasurementDate).Text);

            // A photo picked in the dialog is copied beside the database and attached.
            var photo = Path.Combine(_folder, "boiler.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            OpenFileDialog.Answers.Enqueue(photo);
            var image = await ImageHelper.GetImageFromDialog(measurement);
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(image.ImageUrl));
            Assert.Equal(image.ID, new AllMeasurementImages(listed.MeasurementDate).MeasurementImages.Single().Image.ID);

            // Deleted as the list deletes it (MeasurementListViewModel.DeleteMeasurementFromDB).
            listed.MeasurementDate.DeleteSiteReference();
            ImageHelper.DeleteImages(new AllMeasurementImages(listed.MeasurementDate));
            Assert.True(listed.MeasurementDate.DeleteFromRepo(false, true));
            Assert.Empty(ListFor(site));
            Assert.Empty(repo.GetBlobsWithRefID(id, false));
            Assert.False(File.Exists(image.ImageUrl));
            site.DeleteFromRepo();
        }
    }
}
