/*
 * Customer variant of the CSV import. It puts a CustomerNo mapper ahead of the base mappers,
 * creates each record as a CustomerModel prefilled with the repository's next customer number, and
 * deletes all customers on a worker thread.
 */
using ClientModels.Models;
using VelvaNix.Database;
using VelvaNix.Properties;
using System.Threading.Tasks;

namespace VelvaNix.CSVServices
{
    class CustomerCSVImporter : CSVImporter
    {
        public CustomerCSVImporter(CSVDataMessage csvData) : base(csvData)
        {
            Title = Resources.ImportAsCustomer;
        }

        protected override void MakePropertieMappers()
        {
            base.MakePropertieMappers();
            PropertieMappers.Insert(0, new PropertiesToCSVMapper("CustomerNo", Resources.labCustomerNo, CSVData?.SortedKeys));
        }

        protected override AddressModel GetAddressModel()
        {
            // The CustomerNo mapper runs after this and overwrites the generated number when its
            // column has a value for the row.
            return new CustomerModel(RepositoryAccess.Repo) { CustomerNo = string.Format("{0}", RepositoryAccess.Repo.GetNextCustomerNr()) };
        }

        public override Task DeleteOldAsync() => Task.Run(() => RepositoryAccess.Repo.DeleteAll<CustomerModel>());
    }
}
