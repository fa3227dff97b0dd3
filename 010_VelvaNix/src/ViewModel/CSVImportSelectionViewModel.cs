/*
 * Turns the parsed CSV data into an importer for customers, sites or employees and passes that
 * importer on. The CSVDataMessage comes through the messenger and must arrive before a selection
 * command runs, because each command hands it to an importer's constructor.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.CSVServices;

namespace VelvaNix.ViewModel;

public class CSVImportSelectionViewModel : ViewModelBase
{
    #region SelectCustomerCommand

    private RelayCommand _selectCustomerCommand;

    public RelayCommand SelectCustomerCommand => _selectCustomerCommand ?? (_selectCustomerCommand = new RelayCommand(SelectCustomerCommandExecute));

    private void SelectCustomerCommandExecute()
    {
        CustomerCSVImporter importer = new CustomerCSVImporter(this.CSVData);
        // The explicit type argument delivers the message to recipients registered for CSVImporter
        // rather than for the concrete importer type.
        base.MessengerInstance.Send<CSVImporter>(importer);
    }

    #endregion

    #region SelectSiteCommand

    private RelayCommand _selectSiteCommand;

    public RelayCommand SelectSiteCommand => _selectSiteCommand ?? (_selectSiteCommand = new RelayCommand(SelectSiteCommandExecute));

    private void SelectSiteCommandExecute()
    {
        SiteCSVImporter importer = new SiteCSVImporter(this.CSVData);
        base.MessengerInstance.Send<CSVImporter>(importer);
    }

    #endregion

    #region SelectEmployeeCommand

    private RelayCommand _selectEmployeeCommand;

    public RelayCommand SelectEmployeeCommand => _selectEmployeeCommand ?? (_selectEmployeeCommand = new RelayCommand(SelectEmployeeCommandExecute));

    private void SelectEmployeeCommandExecute()
    {
        EmployeeCSVImporter importer = new EmployeeCSVImporter(this.CSVData);
        base.MessengerInstance.Send<CSVImporter>(importer);
    }

    #endregion

    #region CancelCommand

    private RelayCommand _cancelCommand;

    public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelCommandExecute));

    private void CancelCommandExecute()
    {
        // Closes the window without clearing CSVData; the next CSVDataMessage replaces it.
        base.MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
    }

    #endregion
    public CSVImportSelectionViewModel() : base()
    {
        // Receives the message sent when the file step continues, which carries the sorted keys
        // and the column dictionary.
        base.MessengerInstance.Register<CSVDataMessage>(this, (csvData) =>
        {
            CSVData = csvData;
        });
    }

    CSVDataMessage CSVData { get; set; }
}
