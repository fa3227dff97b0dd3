/*
 * Imports CSV columns as address records. The constructor adds a placeholder at the front of the
 * shared key list and builds one mapper per address property, each preselecting a column.
 * Subclasses supply the record type through GetAddressModel and the removal of existing records
 * through DeleteOldAsync. ImportAsync runs on a worker thread. It takes the row count from the
 * first real key's column, creates a fresh record per row, lets every mapper copy its column's
 * value onto it, saves it, and finally sends one reload message.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Database;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelvaNix.CSVServices
{
    public abstract class CSVImporter
    {
        public CSVImporter(CSVDataMessage csvData)
        {
            CSVData = csvData;
            // This changes the message's own list, and the mappers keep that same list, so the
            // placeholder becomes a selectable entry and every real key moves up by one index.
            CSVData.SortedKeys.Insert(0, Resources.PleaseSelect);
            // This virtual call runs a subclass override before the subclass constructor body, so
            // overrides may rely only on CSVData, which is already set.
            MakePropertieMappers();
        }

        protected abstract AddressModel GetAddressModel();
        public abstract Task DeleteOldAsync();
        protected CSVDataMessage CSVData { get; set; }
        public List<PropertiesToCSVMapper> PropertieMappers { get; set; }
        public string Title { get; set; }

        protected virtual void MakePropertieMappers()
        {
            PropertieMappers = new List<PropertiesToCSVMapper>()
                {
                   new PropertiesToCSVMapper("FirstName", Resources.labFirstname, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("LastName", Resources.labLastname, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("Supplement", Resources.labSupplement, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("Street", Resources.labStreet, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("StreetNo", Resources.StreetNo, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("PostalCode", Resources.labPostalCode, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("City", Resources.labCity, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("TelephoneNumber", Resources.labFon, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("Status", Resources.labStatus, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("Email", Resources.labEmail, CSVData?.SortedKeys),
                   new PropertiesToCSVMapper("Comment", Resources.labComment, CSVData?.SortedKeys)
               };
        }

        public Task ImportAsync()
        {
            return Task.Run(() =>
            {
                // With fewer than two entries only the placeholder is present, so there is no
                // column to import.
                if (CSVData == null || CSVData.SortedKeys.Count < 2) 
                    return;

                // The record count comes from this one column. For example, with keys
                // [placeholder, Name, City] and three values under Name, three records are
                // created; a shorter column is skipped per row by its mapper.
                string csvName = CSVData.SortedKeys[1];
                List<string> rows = CSVData.CSVDict[csvName];
                
                for (int i =0;i < rows.Count;i++)
                {
                    AddressModel address = GetAddressModel();

                    foreach (PropertiesToCSVMapper mapper in PropertieMappers)
                    {
                        mapper.addPropertieToObject(address, CSVData.CSVDict, i);
                    }

                    // This passes true for every row but the last: with three rows it passes true,
                    // true, false.
                    address.SaveToRepo(i < rows.Count -1);
                }

                // Sent once after all rows, from the worker thread, with an empty object under the
                // ReloadSites token.
                Messenger.Default.Send(new object(), ViewModelLocator.ReloadSites);
            });
        }
    }
}
