using System.Linq;
using System.Threading.Tasks;
using ClientModels.Models;
using VelvaNix.ViewModel.Management;
using Xunit;

namespace VelvaNix.Tests.App.Data
{
    /// <summary>
    /// Customers, sites, employees and the own address in the program's database, through the 002
    /// models and RepositoryAccess.Repo; the search is the customer list's (CustomerListViewModel).
    /// </summary>
    public class AddressBookTests
    {
        [Fact]
        public Task Customers_sites_employees_and_own_address_are_kept_numbered_assigned_and_deleted() =>
            WpfHost.Run(typeof(AddressBook), nameof(AddressBook.Customers_sites_employees_and_own_address_are_kept_numbered_assigned_and_deleted));
    }

    internal sealed class AddressBook
    {
        public void Customers_sites_employees_and_own_address_are_kept_numbered_assigned_and_deleted()
        {
            var repo = AppDatabase.Repo;
            repo.DeleteAll<CustomerModel>();
            repo.DeleteAll<SiteModel>();
            repo.DeleteAll<EmployeeModel>();

            // Create: the number the program proposes is the highest numeric one plus one.
            var mill = new CustomerModel(repo) { CustomerNo = "7", CompanyName = "Mill & Sons", City = "Heidelberg" };
            Assert.True(mill.SaveToRepo());
            var baker = new CustomerModel(repo) { CustomerNo = "K1", LastName = "Baker" };
            Assert.True(baker.SaveToRepo());
            Assert.Equal(8, repo.GetNextCustomerNr());
            Assert.True(new SiteModel(repo) { SiteNo = "41", SiteName = "Old boiler" }.SaveToRepo());
            Assert.Equal(42, repo.GetNextSiteNr());
            var employee = new EmployeeModel(repo) { EmployeeNo = repo.GetNextEmployeeNr().ToString(), LastName = "Smith" };
            Assert.True(employee.SaveToRepo());
            Assert.Equal(2, repo.GetNextEmployeeNr());
            Assert.True(repo.DoesCustomerNrExist("7") && repo.DoesEmployeeNrExist("1"));

            // Edit.
            mill.City = "Mannheim";
            Assert.True(mill.SaveToRepo());
            var reloaded = new CustomerModel(repo) { ID = mill.ID };
            Assert.True(reloaded.LoadFromRepo());
            Assert.Equal(("7", "Mill & Sons", "Mannheim"), (reloaded.CustomerNo, reloaded.CompanyName, reloaded.City));

            // Search the customer list by part of a name or city, case-insensitively.
            var list = new CustomerListViewModel("AddressBookTests");
            list.SearchText = "heim";
            Assert.Equal(mill.ID, Assert.Single(list.Customers).ID);
            list.SearchText = string.Empty;
            Assert.Equal(2, list.Customers.Count);

            // Assign a site to a customer.
            var site = new SiteModel(repo) { SiteNo = repo.GetNextSiteNr().ToString(), SiteName = "Boiler house", Customer = reloaded };
            Assert.True(site.SaveToRepo());
            Assert.Equal(site.ID, repo.GetAllSitesForCustomer<SiteModel>(mill.ID).Single().ID);
            var siteAgain = repo.GetSiteForSiteNo("42");
            siteAgain.Repo = repo;
            Assert.True(siteAgain.LoadCustomer());
            Assert.Equal("Mill & Sons", siteAgain.Customer.CompanyName);

            // The own address: one row, which a new instance shows.
            var own = new OwnAddressModel(repo) { CompanyName = "Heating Ltd", Street = "Main Street" };
            Assert.True(own.SaveToRepo());
            var shown = new OwnAddressModel(repo);
            Assert.Equal((own.ID, "Heating Ltd", "Main Street"), (shown.ID, shown.CompanyName, shown.Street));

            // Delete one, then all (what the lists do after the user's Yes).
            Assert.True(baker.DeleteFromRepo());
            Assert.Equal(mill.ID, repo.GetAllObjects<CustomerModel>(false).Single().ID);
            Assert.True(employee.DeleteFromRepo());
            Assert.Empty(repo.GetAllObjects<EmployeeModel>(false));
            Assert.Equal(1, repo.DeleteAll<CustomerModel>());
            Assert.Equal(2, repo.DeleteAll<SiteModel>());
            Assert.Equal(1, repo.GetNextCustomerNr());
        }
    }
}
