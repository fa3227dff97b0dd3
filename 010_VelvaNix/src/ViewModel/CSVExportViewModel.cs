/*
 * Exports data to a CSV file that the user picks. A BaseCSVCreator received through the messenger
 * builds the content as a stream, and the two flags are passed to it. The creator has to be sent
 * before OkCommand runs. A successful save or a cancel closes the window and clears the creator,
 * so each export needs a new one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel;

public class CSVExportViewModel : ViewModelBase
{
    public CSVExportViewModel() : base()
    {
        // Any BaseCSVCreator sent on the default channel replaces the current one, so the most
        // recent message wins.
        base.MessengerInstance.Register<BaseCSVCreator>(this, csvCreator =>
        {
            CSVCreator = csvCreator;
        });
    }

    private BaseCSVCreator CSVCreator { get; set; }

    private bool _allValues = false;
    public bool AllValues
    {
        get => _allValues;
        set
        {
            Set(() => AllValues, ref _allValues, value);
        }
    }

    private bool _selectedValues = false;
    public bool SelectedValues
    {
        get => _selectedValues;
        set
        {
            Set(() => SelectedValues, ref _selectedValues, value);
        }
    }

    private RelayCommand _okCommand;

    public RelayCommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(OkExecute));

    private void OkExecute()
    {
        using (var dlg = new SaveFileDialog())
        {
            dlg.Title = Properties.Resources.CSVExport;
            dlg.Filter = Properties.Resources.CSVFileFilter;
            dlg.DefaultExt = "csv";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.RestoreDirectory = true;
            dlg.ValidateNames = true;

            bool result = dlg.ShowDialog() == DialogResult.OK;

            if (result)
            {
                try
                {
                    UIHelper.SetBusyState();
                    using (var memoryStream = CSVCreator.GetDataStream(AllValues, SelectedValues))
                    using (var fileStream = File.Create(dlg.FileName))
                    {
                        // Rewinds before copying so the whole stream is written, even when the
                        // creator leaves the position at its end.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        memoryStream.CopyTo(fileStream);
                    }
                    // The window closes only after the copy has finished. A failed create or write
                    // shows the message below and leaves the window and creator in place, so the
                    // user can try again.
                    CancelExecute();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
    }

    private RelayCommand _cancelCommand;

    public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute));

    private void CancelExecute()
    {
        base.MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
        // Cleared after the close message so that a reopened window cannot reuse the creator from
        // an earlier export.
        CSVCreator = null;
    }
}
