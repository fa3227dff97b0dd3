/*
 * Each xUnit fact hands WpfHost.Run the Management type and the name of one of its scenario
 * methods, and awaits the task it returns. A Management builds one ViewModelLocator, so every view
 * model a scenario reads shares the same selections: what CustomerList picks is what Customer and
 * Sites act on. Records go into the program's repository through the view models' commands. Each
 * record a scenario stores directly adds an undo action, and Dispose runs those actions in the
 * order they were added, the culture reset first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DadexModels.Model;
using DatabaseClasses;
using ClientModels.Models;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.Management;
using VelvaNix.ViewModel.SubViewModel;
using Xunit;
using WinForms = System.Windows.Forms;

namespace VelvaNix.Tests.App.ViewModels
{
    /// <summary>
    /// Customers and sites through the view models the management page binds
    /// (ViewModelLocator's CustomerList, Customer, Sites), on the program's repository.
    /// </summary>
    public class ManagementTests
    {
        /// <summary>
        /// The method names come from nameof, so renaming a scenario in Management keeps these
        /// facts pointing at it.
        /// </summary>
        [Fact]
        public Task Customer_is_added_edited_and_deleted() => WpfHost.Run(typeof(Management), nameof(Management.Customer_is_added_edited_and_deleted));

        [Fact]
        public Task New_customer_is_refused_at_the_limit_while_a_search_is_active() => WpfHost.Run(typeof(Management), nameof(Management.New_customer_is_refused_at_the_limit_while_a_search_is_active));

        [Fact]
        public Task Site_of_a_customer_is_added_searched_edited_and_deleted() => WpfHost.Run(typeof(Management), nameof(Management.Site_of_a_customer_is_added_searched_edited_and_deleted));

        [Fact]
        public Task Site_is_selected_for_a_saved_measurement() => WpfHost.Run(typeof(Management), nameof(Management.Site_is_selected_for_a_saved_measurement));

        [Fact]
        public Task Add_photo_before_a_measurement_is_picked_does_nothing() => WpfHost.Run(typeof(Management), nameof(Management.Add_photo_before_a_measurement_is_picked_does_nothing));

        [Fact]
        public Task Selected_site_is_deleted_from_the_management_page() => WpfHost.Run(typeof(Management), nameof(Management.Selected_site_is_deleted_from_the_management_page));
    }

    /// <summary>
    /// Holds the shared locator and the undo actions of one scenario; Dispose is where everything
    /// the scenario stored is removed again.
    /// </summary>
    internal sealed class Management : IDisposable
    {
        private readonly ViewModelLocator _locator;

        /// <summary>
        /// Dispose runs these with List.ForEach, so they run in the order they were added, not in
        /// reverse.
        /// </summary>
        private readonly List<Action> _cleanup = new List<Action>();

        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture in force
        /// before the constructor switches it to en-GB.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        public Management()
        {
            // App sets the chosen or the system's language at start; the views' models read it.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("en-GB");
            // Added first, so Dispose restores the culture before it runs any repository cleanup.
            _cleanup.Add(() => CultureInfo.CurrentCulture = _culture);
            // The discard only reads AppDatabase.Repo, so whatever that property does on first
            // access happens before the locator builds any view model.
            _ = AppDatabase.Repo;
            _locator = new ViewModelLocator();
        }

        public void Dispose() => _cleanup.ForEach(a => a());

        /// <summary>
        /// Stores a customer at once and registers its deletion, so a scenario can use it and leave
        /// nothing behind.
        /// </summary>
        private CustomerModel NewCustomer()
        {
            // The number is "C" plus the first 8 hex digits of a fresh Guid, for example
            // "C3f2a9c1b", so repeated runs do not meet an earlier customer's number.
            var customer = new CustomerModel(AppDatabase.Repo) { CustomerNo = "C" + Guid.NewGuid().ToString("N")[..8], CompanyName = "Acme Heating" };
            customer.SaveToRepo();
            _cleanup.Add(() => customer.DeleteFromRepo());
            return customer;
        }

        /// <summary>
        /// NewCustomerCommand switches Customer to Edit mode with a new SelectedCustomer that
        /// already has a number. Save switches back to Address mode and stores the customer, which
        /// the test then finds by that number. Edit and Save update it, and delete clears the
        /// selection.
        /// </summary>
        public void Customer_is_added_edited_and_deleted()
        {
            var list = _locator.CustomerList;
            var customer = _locator.Customer;

            list.NewCustomerCommand.Execute(null);
            Assert.Equal(AddressEditViewModus.Edit, customer.ViewModus);
            var number = customer.SelectedCustomer.CustomerNo;
            customer.SelectedCustomer.CompanyName = "Acme Heating";
            customer.SaveCommand.Execute(null);
            Assert.Equal(AddressEditViewModus.Address, customer.ViewModus);
            // Single throws unless exactly one stored customer has this number, so the save must
            // store it once.
            var saved = AppDatabase.Repo.GetAllObjects<CustomerModel>(true).Single(c => c.CustomerNo == number);
            Assert.Equal("Acme Heating", saved.CompanyName);

            customer.EditCommand.Execute(null);
            customer.SelectedCustomer.City = "Oldtown";
            customer.SaveCommand.Execute(null);
            Assert.Equal("Oldtown", AppDatabase.Repo.GetObjectWithID<CustomerModel>(saved.ID).City);

            // The queued Yes answers the confirmation the delete command asks for; without it the
            // customer would not be removed.
            WinForms.MessageBox.Answers.Enqueue(WinForms.DialogResult.Yes);
            customer.DeleteCustomerCommmand.Execute(null);
            Assert.Null(AppDatabase.Repo.GetObjectWithID<CustomerModel>(saved.ID));
            Assert.Null(customer.SelectedCustomer);
        }

        /// <summary>
        /// The loop stops at 15 customers and adds none if 15 or more are already stored. Each
        /// customer it adds is deleted on Dispose. With the store full and a search that matches
        /// nothing, the list is empty, yet the new-customer command is still refused.
        /// </summary>
        public void New_customer_is_refused_at_the_limit_while_a_search_is_active()
        {
            // Without a licence 15 customers may be stored (LicenseLimitationModel.MaxCountCustomers); the search shows none.
            while (AppDatabase.Repo.GetAllObjects<CustomerModel>(true).Count() < 15) NewCustomer();
            var list = _locator.CustomerList;
            list.SearchText = "no such customer";
            Assert.Empty(list.Customers);
            Assert.False(list.NewCustomerCommand.CanExecute(null));
        }

        /// <summary>
        /// The site commands work on the customer selected in CustomerList, because Customer and
        /// Sites come from the same locator.
        /// </summary>
        public void Site_of_a_customer_is_added_searched_edited_and_deleted()
        {
            var customer = NewCustomer();
            var sites = _locator.Sites;
            // The customer picked in the list.
            _locator.CustomerList.SelectedCustomer = _locator.CustomerList.Customers.Single(c => c.ID == customer.ID);

            // NewSiteCommand belongs to the Customer view model, but the Sites view model is the
            // one that goes into Edit mode with the new site.
            _locator.Customer.NewSiteCommand.Execute(null);
            Assert.Equal(AddressEditViewModus.Edit, sites.ViewModus);
            var number = sites.SelectedSite.SiteNo;
            sites.SelectedSite.SiteName = "Boiler house";
            sites.SaveCommand.Execute(null);
            Assert.Equal(AddressEditViewModus.Address, sites.ViewModus);
            // The customer is new, so Single proves the save stored exactly one site for it.
            var saved = AppDatabase.Repo.GetAllSitesForCustomer<SiteModel>(customer.ID).Single();
            Assert.Equal((number, "Boiler house"), (saved.SiteNo, saved.SiteName));

            // The list shows what the search finds; Collection is WPF's ICollectionView, which .NET here lacks.
            IEnumerable<SiteModel> Shown() => ((System.Collections.IEnumerable)typeof(SiteListViewModel).GetProperty("Collection").GetValue(_locator.SiteList)).Cast<SiteModel>();
            // "roof" matches nothing, while lower-case "boiler" finds "Boiler house", so the
            // search ignores case. The same is asserted for every site shown.
            _locator.SiteList.SearchText = "roof";
            Assert.Empty(Shown());
            _locator.SiteList.SearchText = "boiler";
            Assert.Contains(saved.ID, Shown().Select(s => s.ID));
            Assert.All(Shown(), s => Assert.Contains("Boiler", s.SiteName));

            sites.EditCommand.Execute(null);
            sites.SelectedSite.City = "Oldtown";
            sites.SaveCommand.Execute(null);
            Assert.Equal("Oldtown", AppDatabase.Repo.GetObjectWithID<SiteModel>(saved.ID).City);

            // The delete confirmation is answered Yes; the site must then be gone from the
            // repository.
            WinForms.MessageBox.Answers.Enqueue(WinForms.DialogResult.Yes);
            sites.DeleteSiteCommmand.Execute(null);
            Assert.Null(AppDatabase.Repo.GetObjectWithID<SiteModel>(saved.ID));
        }

        /// <summary>
        /// A measurement is stored, picked in MeasurementList, and a site is then picked in
        /// SelectSite. The link lands as a TYPE_SITEMEAS table reference with the measurement in
        /// its second reference and the site's ID in RefId1.
        /// </summary>
        public void Site_is_selected_for_a_saved_measurement()
        {
            // NewCustomer runs inside the initializer, so the customer's deletion is registered
            // before the site's.
            var site = new SiteModel(AppDatabase.Repo) { SiteNo = "S" + Guid.NewGuid().ToString("N")[..8], SiteName = "Boiler house", Customer = NewCustomer() };
            site.SaveToRepo();
            _cleanup.Add(() => site.DeleteFromRepo());
            // The returned number is also the ID of the blob read next, which is deleted on
            // Dispose.
            var measurement = StoredMeasurement.Save(null, new DateTime(2024, 3, 1, 9, 30, 0));
            var blob = AppDatabase.Repo.GetObjectWithID<DBBlobModel>(measurement);
            _cleanup.Add(() => AppDatabase.Repo.DeleteBlob(blob, true));
            var saved = _locator.SavedMeasurement;

            // The measurement picked in the management page's list (a list item as MeasurementWrapper makes it).
            _locator.MeasurementList.SelectedMeasurement = new MeasurementDateContainer(new DadexDate(AppDatabase.Repo) { BlobModel = blob }, true);
            // The command can run only once a measurement is picked; this item wraps the blob just
            // stored.
            Assert.True(saved.SelectSiteForMeasurementCommand.CanExecute(null));
            // MainWindow opens SelectSiteWindow on the SelectSiteMessage; its list is the locator's SelectSite, where the
            // user picks the site.
            saved.SelectSiteForMeasurementCommand.Execute(null);
            // Picking the site in SelectSite is the step that writes the reference checked below.
            _locator.SelectSite.SelectedSite = _locator.SelectSite.Sites.Single(s => s.ID == site.ID);

            // Single shows that exactly one site reference exists for this measurement.
            var reference = AppDatabase.Repo.GetTableRefWithTypIDAndRef2(TableReferenceModel.TYPE_SITEMEAS, measurement).Single();
            Assert.Equal(site.ID, reference.RefId1);
        }

        /// <summary>
        /// The queued file answer is never taken: it is still in the queue after the command, and
        /// no images are loaded.
        /// </summary>
        public void Add_photo_before_a_measurement_is_picked_does_nothing()
        {
            // The page's photo box (ImageInfoViewModel) before a measurement is picked in the list.
            var images = new ImageInfoViewModel(Guid.NewGuid().ToString("N"));
            // The file is never created; the path only fills the dialog's answer queue.
            var photo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "boiler.jpg");
            Microsoft.Win32.OpenFileDialog.Answers.Enqueue(photo);
            images.AddFotoCommand.Execute(null);
            // No dialog opens, nothing is stored, and the program goes on.
            Assert.True(Microsoft.Win32.OpenFileDialog.Answers.TryDequeue(out var unpicked));
            Assert.Equal(photo, unpicked);
            Assert.Null(images.Images);
        }

        /// <summary>
        /// The site is deleted by the page itself, so its undo action first checks that the site
        /// still exists.
        /// </summary>
        public void Selected_site_is_deleted_from_the_management_page()
        {
            var site = new SiteModel(AppDatabase.Repo) { SiteNo = "S" + Guid.NewGuid().ToString("N")[..8], SiteName = "Boiler house", Customer = NewCustomer() };
            site.SaveToRepo();
            _cleanup.Add(() => { if (AppDatabase.Repo.GetObjectWithID<SiteModel>(site.ID) != null) site.DeleteFromRepo(); });
            var managment = _locator.Managment;
            // The customer, then its site, picked in the page's lists.
            _locator.CustomerList.SelectedCustomer = _locator.CustomerList.Customers.Single(c => c.ID == site.Customer.ID);
            _locator.SiteList.SelectedSite = _locator.SiteList.Sites.Single(s => s.ID == site.ID);
            // Managment's SelectedSite follows the selection in SiteList.
            Assert.Equal(site.ID, managment.SelectedSite.ID);

            // The Delete button beside the site (ManagmentView) passes no parameter.
            System.Windows.MessageBox.Answers.Enqueue(System.Windows.MessageBoxResult.Yes);
            // This confirmation goes through WPF's MessageBox, not the WinForms one used for the
            // other deletes, so the Yes is queued there.
            managment.DeleteSelectedSiteCommand.Execute(null);
            // The question shown names the site by its number.
            Assert.Contains(site.SiteNo, System.Windows.MessageBox.Shown.Last().Text);
            Assert.Null(AppDatabase.Repo.GetObjectWithID<SiteModel>(site.ID));
        }
    }
}
