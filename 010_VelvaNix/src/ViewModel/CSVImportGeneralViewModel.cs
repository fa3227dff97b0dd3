/*
 * Tracks which page of the CSV import wizard is shown. It is 0 when the import window opens, 1
 * once a parsed file arrives as a CSVDataMessage, and 2 once an importer arrives as a CSVImporter
 * message.
 */
using GalaSoft.MvvmLight;
using VelvaNix.CSVServices;

namespace VelvaNix.ViewModel;

public class CSVImportGeneralViewModel : ViewModelBase
{
    public CSVImportGeneralViewModel() : base()
    {
        SelectedIndex = 0;

        base.MessengerInstance.Register<object>(this, ViewModelLocator.ShowWindowCSVImport,
            obj =>
            {
                SelectedIndex = 0;
            });

        base.MessengerInstance.Register<CSVDataMessage>(this, csvdataMessage =>
        {
            SelectedIndex = 1;
        });

        base.MessengerInstance.Register<CSVImporter>(this, csvImporter =>
        {
            SelectedIndex = 2;
        });
    }

    private int _selectedIndex;
    public int SelectedIndex
    {
        get { return _selectedIndex; }
        set { Set(() => SelectedIndex, ref _selectedIndex, value); }
    }
}
