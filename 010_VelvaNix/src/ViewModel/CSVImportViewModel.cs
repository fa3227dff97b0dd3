/*
 * Runs the importer chosen in the previous step. It either adds to the existing data or, after a
 * confirmation, deletes the old data first. Each run closes the window once it has finished.
 */
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.CSVServices;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel;

public class CSVImportViewModel : ViewModelBase
{
    public CSVImportViewModel() : base()
    {
        base.MessengerInstance.Register<CSVImporter>(this, csvImporter =>
        {
            // The most recent CSVImporter message replaces any earlier importer.
            Importer = csvImporter;
        });
    }

    private RelayCommand _replaceCommand;
    public RelayCommand ReplaceCommand => _replaceCommand ?? (_replaceCommand = new RelayCommand(ReplaceExecute));

    private void ReplaceExecute()
    {
        var dlg = MessageBox.Show(Properties.Resources.OldAreDeleted, "VelvaNix",
            MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
        // Cancelling the warning leaves both the data and the window untouched. Only OK leads to
        // DeleteOld and then the normal import.
        if (dlg == DialogResult.Cancel) return;
        Importer.DeleteOld();
        OkExecute();
    }

    private RelayCommand _okCommand;
    public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(OkExecute));

    private void OkExecute()
    {
        UIHelper.SetBusyState();
        // If no importer has been received, nothing is imported, but the window still closes.
        Importer?.Import();
        CancelExecute();
    }

    private RelayCommand _cancelCommand;

    public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute));

    private void CancelExecute()
    {
        base.MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
    }

    private CSVImporter _importer;

    public CSVImporter Importer
    {
        get { return _importer; }
        set { Set(() => Importer, ref _importer, value); }
    }
}
