/*
 * Loads a CSV file the user picks into a dictionary from column name to values, then hands it to
 * the next import step. Changing the file path, the encoding or the delimiter reparses the file
 * through ParceCSV. That call rebuilds CSVDict and SortedKeys from scratch and requeries whether
 * ContinueCommand may run. ContinueCommand sends both as a CSVDataMessage. Cancelling closes the
 * window and runs Reset, which also runs each time the import window is shown.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using VelvaNix.CSVServices;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualBasic.FileIO;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel;

public class CSVImportFileViewModel : ViewModelBase
{

    #region SearchFileCommand

    private RelayCommand _searchFileCommand;

    public RelayCommand SearchFileCommand => _searchFileCommand ?? (_searchFileCommand = new RelayCommand(SearchFileExecute));


    private void SearchFileExecute()
    {
        var openFileDialog = new OpenFileDialog
        {
            Title = Properties.Resources.CSVImport,
            Filter = Properties.Resources.CSVFileFilter,
            DefaultExt = "csv",
            ValidateNames = true
        };
        // This ShowDialog returns a nullable bool, and only true counts as a choice. Cancelling
        // keeps the previous path and does not reparse.
        if (openFileDialog.ShowDialog() == true)
        {
            FilePath = openFileDialog.FileName;
        }
    }

    #endregion

    #region ContinueCommand

    private RelayCommand _continueCommand;

    public RelayCommand ContinueCommand => _continueCommand ?? (_continueCommand = new RelayCommand(ContinueExecute, ContinueCanExecute));

    private void ContinueExecute()
    {
        // Sorts the header list in place just before sending. CSVDict is keyed by name, so values
        // can still be found without the file's column order.
        SortedKeys.Sort();
        MessengerInstance.Send(new CSVDataMessage()
        {
            SortedKeys = this.SortedKeys,
            CSVDict = this.CSVDict
        });
    }

    private bool ContinueCanExecute()
    {
        // Needs at least two columns, and a null list yields false. Example: the header Name;City
        // read with the comma delimiter gives the single key "Name;City", so the command stays
        // disabled until Delimiter is switched to Semicolon.
        return SortedKeys?.Count > 1;
    }

    #endregion

    #region CancelCommand

    private RelayCommand _cancelCommand;

    public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute));

    private void CancelExecute()
    {
        base.MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
        Reset();
    }

    #endregion

    public CSVImportFileViewModel() : base()
    {
        Reset();

        // Resets on each showing of the import window so a previous file does not carry into a new
        // import.
        base.MessengerInstance.Register<object>(this, ViewModelLocator.ShowWindowCSVImport,
            obj =>
            {
                Reset();
            });
    }

    /// <summary>
    /// FilePath is cleared before the encoding is set. The encoding setter's ParceCSV call then
    /// returns at once instead of reading the old file.
    /// </summary>
    private void Reset()
    {
        CSVDict = null;
        SortedKeys = null;
        FilePath = null;
        SelectedEncoding = Encoding.Default;
    }

    private List<Encoding> _encodings;
    public List<Encoding> Encodings
    {
        get
        {
            return _encodings ?? (_encodings = new List<Encoding>()
            {
                Encoding.Default,
                Encoding.UTF8,
                Encoding.Unicode,
                Encoding.UTF7,
                Encoding.UTF32,
                Encoding.ASCII,
                Encoding.BigEndianUnicode
            });
        }
        set { Set(() => Encodings, ref _encodings, value); }
    }

    private Encoding _selectedEncoding;
    public Encoding SelectedEncoding
    {
        get
        {
            return _selectedEncoding;
        }
        set
        {
            // Set returns true only when the value actually changed, so picking the same encoding
            // again does not reparse.
            if (Set(() => SelectedEncoding, ref _selectedEncoding, value))
            {
                ParceCSV();
            }
        }
    }


    private string _filePath;
    public string FilePath
    {
        get
        {
            return _filePath;
        }
        set
        {
            if (Set(() => FilePath, ref _filePath, value))
            {
                ParceCSV();
            }
        }
    }

    #region Variables to be filled as preparation for send message
    Dictionary<string, List<string>> CSVDict;
    private List<string> _sortedKeys;
    public List<string> SortedKeys
    {
        get { return _sortedKeys; }
        set { Set(() => SortedKeys, ref _sortedKeys, value); }
    }

    #endregion


    public enum EDelimiter
    {
        Comma,
        Semicolon
    }

    private EDelimiter _delimiter;
    public EDelimiter Delimiter
    {
        get { return _delimiter; }
        set { if(Set(() => Delimiter, ref _delimiter, value))
            {
                ParceCSV();
            }
        }
    }

    string GetDelimiterString()
    {
        switch (Delimiter)
        {
            case EDelimiter.Comma:
                return ",";
            case EDelimiter.Semicolon:
                return ";";
            default:
                return ",";
        }
    }


    #region private helpers
    /// <summary>
    /// The first record becomes the list of keys. Each later record adds its field i to the list of
    /// key i.
    /// </summary>
    private void ParceCSV()
    {
        // Nothing is parsed until a file is chosen, and in that case CSVDict and SortedKeys keep
        // their current values.
        if (string.IsNullOrEmpty(FilePath) )
            return;

        UIHelper.SetBusyState();

        CSVDict = new Dictionary<string, List<string>>();
        // Cleared first so that a file without records ends with SortedKeys null and
        // ContinueCommand disabled.
        SortedKeys = null;
        bool firstLine = true;
        using (TextFieldParser csvReader = new TextFieldParser(FilePath, SelectedEncoding))
        {
            csvReader.TextFieldType = FieldType.Delimited;
            csvReader.SetDelimiters(GetDelimiterString());

            // Read CSV file
            while (!csvReader.EndOfData)
            {
                // A failure inside this block drops only the current record, and the loop goes on
                // with the next one.
                try
                {
                    String[] currentLine = csvReader.ReadFields();
                    if (firstLine)
                    {
                        firstLine = false;
                        SortedKeys = new List<string>(currentLine);
                        foreach (String key in SortedKeys)
                        {
                            // A header name that appears twice keeps one list, so both columns add
                            // their values to that list.
                            CSVDict[key] = new List<string>();
                        }

                    }
                    else
                    {
                        for (int i = 0; i < currentLine.Length; i++)
                        {
                            // Fields beyond the header count are skipped. A record shorter than
                            // the header adds nothing to the trailing keys, so the lists can
                            // differ in length. Example: header A,B and record 1,2,3 add 1 to A
                            // and 2 to B, and 3 is dropped.
                            if (i >= SortedKeys?.Count)
                                continue;
                            string value = currentLine[i];
                            string key = SortedKeys[i];
                            CSVDict[key].Add(value);
                        }
                    }


                }
                catch (Exception)
                {

                }

            }
        }

        // Parsing changes SortedKeys without the command noticing, so its enabled state is
        // requeried here.
        ContinueCommand.RaiseCanExecuteChanged();
    }

    #endregion
}
