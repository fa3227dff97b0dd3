using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using ClientModels.Models;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using VelvaNix.Helper;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.SubViewModel;
using Xunit;

namespace VelvaNix.Tests.App.Data
{
    /// <summary>
    /// CSV files through the program's import and export windows' view models (from the
    /// ViewModelLocator, as the views take them): customers, sites and employees are imported from
    /// files the test writes, and a stored measurement is exported.
    /// </summary>
    public class CsvTests
    {
        [Fact]
        public Task Customers_sites_and_employees_are_imported_and_a_measurement_exported() =>
            WpfHost.Run(typeof(CsvFiles), nameof(CsvFiles.Customers_sites_and_employees_are_imported_and_a_measurement_exported));
    }

    internal sealed class CsvFiles : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly string _folder = Directory.CreateTempSubdirectory("VelvaNix.Csv.").FullName;
        private readonly ViewModelLocator _locator = new ViewModelLocator();

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>Waits for the window to be closed, which the import and export windows do when done.</summary>
        private async Task UntilClosed(Action action)
        {
            var closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Messenger.Default.Register<object>(this, ViewModelLocator.CloseWindow, _ => closed.TrySetResult());
            action();
            await closed.Task.WaitAsync(Wait);
            Messenger.Default.Unregister<object>(this, ViewModelLocator.CloseWindow);
        }

        /// <summary>The import window: file (semicolons), what to import it as, OK.</summary>
        private async Task Import(string name, string[] lines, Func<CSVImportSelectionViewModel, ICommand> importAs)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllLines(path, lines, Encoding.UTF8);
            Messenger.Default.Send(new object(), ViewModelLocator.ShowWindowCSVImport);
            var file = _locator.CSVImportFile;
            var parsed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler done = (s, e) => parsed.TrySetResult();
            file.ContinueCommand.CanExecuteChanged += done;
            file.Delimiter = CSVImportFileViewModel.EDelimiter.Semicolon;
            file.FilePath = path;
            await parsed.Task.WaitAsync(Wait);
            file.ContinueCommand.CanExecuteChanged -= done;
            file.ContinueCommand.Execute(null);
            importAs(_locator.CSVImportSelection).Execute(null);
            await UntilClosed(() => _locator.CSVImport.OkCommand.Execute(null));
        }

        public async Task Customers_sites_and_employees_are_imported_and_a_measurement_exported()
        {
            var repo = AppDatabase.Repo;
            var tag = Guid.NewGuid().ToString("N")[..6];

            // The row with text after a closing quote can't be read: it is left out, the others keep their columns.
            await Import("customers.csv", new[]
            {
                $"{Resources.labCustomerNo};{Resources.labLastname};{Resources.labFirstname}",
                $"C{tag}1;Miller;Anna",
                $"\"C{tag}2\"x;Baker;Bob",
                $"C{tag}3;\"Smith; Jones\";Carl",
            }, selection => selection.SelectCustomerCommand);
            var customers = repo.GetAllObjects<CustomerModel>(false).Where(c => c.CustomerNo?.Contains(tag) == true).OrderBy(c => c.CustomerNo);
            Assert.Equal(new[] { ($"C{tag}1", "Miller", "Anna"), ($"C{tag}3", "Smith; Jones", "Carl") }, customers.Select(c => (c.CustomerNo, c.LastName, c.FirstName)));

            await Import("sites.csv", new[] { $"{Resources.SiteNo};{Resources.SiteName}", $"S{tag};Boiler house" }, selection => selection.SelectSiteCommand);
            var site = repo.GetSiteForSiteNo($"S{tag}");
            Assert.Equal("Boiler house", site.SiteName);

            await Import("employees.csv", new[] { $"{Resources.EmployeeNo};{Resources.labLastname}", $"E{tag};Smith" }, selection => selection.SelectEmployeeCommand);
            var employee = repo.GetAllObjects<EmployeeModel>(false).Single(e => e.EmployeeNo == $"E{tag}");
            Assert.Equal("Smith", employee.LastName);
            repo.DeleteObject(employee);

            // Export of a stored measurement, all values, as its saved view hands it to the export window.
            site.Repo = repo;
            var measurement = await StoredMeasurement.Load(StoredMeasurement.Save(site, new DateTime(2024, 5, 6, 7, 8, 9)));
            Messenger.Default.Send<BaseCSVCreator>(new DadexCSVCreator(measurement));
            var export = Path.Combine(_folder, "measurement.csv");
            SaveFileDialog.Answers.Enqueue(export);
            _locator.CSVExport.AllValues = true;
            await UntilClosed(() => _locator.CSVExport.OkCommand.Execute(null));
            var lines = File.ReadAllLines(export);
            Assert.Equal(2, lines.Length);
            Assert.All(measurement.AllValues, value => Assert.Contains(value.Name, lines[0]));
            Assert.StartsWith($"S{tag}", lines[1]);
            Assert.EndsWith("42", lines[1]);

            // Date and time combined: one field, the time to the second, the columns as in the header.
            Messenger.Default.Send<BaseCSVCreator>(new DadexCSVCreator(measurement));
            SaveFileDialog.Answers.Enqueue(export);
            _locator.CSVExport.CombineDateAndTimeField = true;
            await UntilClosed(() => _locator.CSVExport.OkCommand.Execute(null));
            var fields = File.ReadAllLines(export).Select(l => l.Split(Tools.Helper.FormatHelper.GetCommaSeparator())).ToArray();
            Assert.Equal(fields[0].Length, fields[1].Length);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9).ToString("G"), fields[1][2]);

            measurement.MeasurementDate.DeleteSiteReference();
            measurement.MeasurementDate.DeleteFromRepo(false, true);
            site.DeleteFromRepo();
            foreach (var customer in customers.ToList()) { customer.Repo = repo; customer.DeleteFromRepo(); }
        }
    }
}
