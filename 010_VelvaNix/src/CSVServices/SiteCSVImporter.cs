/*
 * Site variant of the CSV import. It puts SiteNo and SiteName mappers first, in that order, and
 * appends a MeterNo mapper after the base ones. Each record is created as a SiteModel prefilled
 * with the next site number, and all sites are deleted on a worker thread.
 */
using ClientModels.Models;
using VelvaNix.Database;
using VelvaNix.Properties;
using System.Threading.Tasks;

namespace VelvaNix.CSVServices
{
    class SiteCSVImporter : CSVImporter
    {
        public SiteCSVImporter(CSVDataMessage csvData) : base(csvData)
        {
            Title = Resources.ImportAsSite;
        }

        protected override void MakePropertieMappers()
        {
            base.MakePropertieMappers();
            PropertieMappers.Insert(0, new PropertiesToCSVMapper("SiteNo", Resources.SiteNo, CSVData?.SortedKeys));
            PropertieMappers.Insert(1, new PropertiesToCSVMapper("SiteName", Resources.SiteName, CSVData?.SortedKeys));
            PropertieMappers.Add(new PropertiesToCSVMapper("MeterNo", Resources.MeterNo, CSVData?.SortedKeys));
        }

        protected override AddressModel GetAddressModel()
        {
            // The SiteNo mapper runs after this and overwrites the generated number when its
            // column has a value for the row.
            return new SiteModel(RepositoryAccess.Repo) { SiteNo = string.Format("{0}", RepositoryAccess.Repo.GetNextSiteNr()) };
        }

        public override Task DeleteOldAsync()=> Task.Run(() => RepositoryAccess.Repo.DeleteAll<SiteModel>());
    }
}
