/*
 * Employee variant of the CSV import. It puts an EmployeeNo mapper ahead of the base mappers,
 * creates each record as an EmployeeModel prefilled with the repository's next employee number,
 * and deletes all employees on a worker thread.
 */
using ClientModels.Models;
using VelvaNix.Database;
using VelvaNix.Properties;
using System.Threading.Tasks;

namespace VelvaNix.CSVServices
{
    class EmployeeCSVImporter : CSVImporter
    {
        public EmployeeCSVImporter(CSVDataMessage csvData) : base(csvData)
        {
            Title = Resources.ImportAsEmployee;
        }

        protected override void MakePropertieMappers()
        {
            base.MakePropertieMappers();
            PropertieMappers.Insert(0, new PropertiesToCSVMapper("EmployeeNo", Resources.EmployeeNo, CSVData?.SortedKeys));
        }

        protected override AddressModel GetAddressModel()
        {
            // The EmployeeNo mapper runs after this and overwrites the generated number when its
            // column has a value for the row.
            return new EmployeeModel(RepositoryAccess.Repo) { EmployeeNo = string.Format("{0}", RepositoryAccess.Repo.GetNextEmployeeNr()) };
        }

        public override Task DeleteOldAsync() => Task.Run(() => RepositoryAccess.Repo.DeleteAll<EmployeeModel>());
    }
}
