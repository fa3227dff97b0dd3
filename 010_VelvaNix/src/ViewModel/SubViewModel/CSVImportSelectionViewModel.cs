/*
 * Holds the parsed CSV data for the import wizard's selection step and turns the user's choice of
 * target into a concrete importer. Each select command wraps the last received CSVDataMessage in a
 * customer, site or employee importer. It then sends the importer typed as the CSVImporter base,
 * so it reaches view models registered for CSVImporter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.CSVServices;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class CSVImportSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Replaced by each CSVDataMessage; the select commands use whatever message arrived most
        /// recently.
        /// </summary>
        private CSVDataMessage _csvData;

        public CSVImportSelectionViewModel()
        {
            MessengerInstance.Register(this, (CSVDataMessage csvData) =>
            {
                _csvData = csvData;
            });
        }

        #region Commands

        private RelayCommand _selectCustomerCommand;
        public RelayCommand SelectCustomerCommand
        {
            get
            {
                return _selectCustomerCommand ?? (_selectCustomerCommand = new RelayCommand(() =>
                {
                    CustomerCSVImporter customerImporter = new CustomerCSVImporter(_csvData);
                    // The cast fixes the messenger's message type to CSVImporter; MVVM Light
                    // delivers by that declared type, so recipients registered for the base type
                    // receive it.
                    MessengerInstance.Send(customerImporter as CSVImporter);
                }));
            }
        }

        private RelayCommand _selectSiteCommand;
        public RelayCommand SelectSiteCommand
        {
            get
            {
                return _selectSiteCommand ?? (_selectSiteCommand = new RelayCommand(() =>
                {
                    SiteCSVImporter siteImporter = new SiteCSVImporter(_csvData);
                    MessengerInstance.Send(siteImporter as CSVImporter);
                }));
            }
        }

        private RelayCommand _selectEmployeeCommand;
        public RelayCommand SelectEmployeeCommand
        {
            get
            {
                return _selectEmployeeCommand ?? (_selectEmployeeCommand = new RelayCommand(() =>
                {
                    EmployeeCSVImporter employeeImporter = new EmployeeCSVImporter(_csvData);
                    MessengerInstance.Send(employeeImporter as CSVImporter);
                }));
            }
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                // Closes the window only; the stored CSV data is kept until the next
                // CSVDataMessage replaces it.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow)));
            }
        }
        #endregion
    }
}
