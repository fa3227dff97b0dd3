/*
 * Reads a user-chosen CSV file into one value list per header column, for the first step of the
 * import window. Changing the file path, the encoding or the delimiter starts a new background
 * parse. A version counter makes sure that only the newest parse publishes its keys and dictionary
 * on the UI thread. Once more than one column has been found, Continue sorts the header names and
 * sends them together with the dictionary as a CSVDataMessage for the next step. Reset runs on
 * construction, on each show of the import window and on cancel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.VisualBasic.FileIO;
using Microsoft.Win32;
using VelvaNix.CSVServices;
using VelvaNix.Helper;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class CSVImportFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Maps each header name to the column's values in row order; it is replaced as a whole
        /// when a parse finishes and is null while one is running.
        /// </summary>
        private Dictionary<string, List<string>> _csvDict;

        /// <summary>
        /// Number of the latest parse request. Only the run with this number publishes its result.
        /// </summary>
        private int _parseVersion;

        #region Enum

        /// <summary>
        /// The enum's default is Comma, so a fresh instance parses with ",".
        /// </summary>
        public enum EDelimiter
        {
            Comma,
            Semicolon
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the CSVImportFileViewModel class.
        /// </summary>
        public CSVImportFileViewModel()
        {
            // Setting FilePath to null inside Reset bumps the parse version, so any parse still
            // running will not publish after a reset.
            Reset();

            MessengerInstance.Register(this, ViewModelLocator.ShowWindowCSVImport, (object obj) => Reset());
        }

        #region Properties

        /// <summary>
        /// Returns a new list on each read; the fourth entry is the Windows code page 1252.
        /// </summary>
        public List<System.Text.Encoding> Encodings
        {
            get
            {
                List<System.Text.Encoding> encodings = new List<System.Text.Encoding>
                {
                    System.Text.Encoding.Default,
                    System.Text.Encoding.UTF8,
                    System.Text.Encoding.Unicode,
                    System.Text.Encoding.GetEncoding(1252),
                    System.Text.Encoding.UTF32,
                    System.Text.Encoding.ASCII,
                    System.Text.Encoding.BigEndianUnicode
                };

                return encodings;
            }
        }

        private System.Text.Encoding _selectedEncoding;
        public System.Text.Encoding SelectedEncoding
        {
            get => _selectedEncoding;
            set
            {
                // Reparses only when the value actually changed; the returned task is not awaited.
                if (Set(ref _selectedEncoding, value))
                {
                    ParceCsvAsync();
                }
            }
        }

        private string _filePath;
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (Set(ref _filePath, value))
                {
                    ParceCsvAsync();
                }
            }
        }

        private List<string> _sortedKeys;
        public List<string> SortedKeys
        {
            get => _sortedKeys;
            set => Set(ref _sortedKeys, value);
        }
        private EDelimiter _delimiter;
        public EDelimiter Delimiter
        {
            get => _delimiter;
            set
            {
                if (Set(ref _delimiter, value))
                {
                    ParceCsvAsync();
                }
            }
        }

        #endregion

        private void Reset()
        {
            // The dictionary is cleared directly because it has no change notification; SortedKeys
            // is set through its property so the binding updates.
            _csvDict = null;

            SortedKeys = null;
            FilePath = null;
            SelectedEncoding = System.Text.Encoding.Default;
        }
        private string GetDelimiter()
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

        private Task ParceCsvAsync()
        {
            // Incremented before the empty-path check, so even a cleared path invalidates any
            // earlier parse that is still running.
            int version = ++_parseVersion;
            if (!string.IsNullOrEmpty(FilePath))
            {
                UIHelper.SetBusyState();
                // Clears the old result right away so Continue cannot send stale data while the
                // new parse runs.
                _csvDict = null;
                SortedKeys = null;

                return Task.Run(() =>
                {
                    Dictionary<string, List<string>> csvDict = new Dictionary<string, List<string>>();
                    List<string> sortedKeys = null;

                    using (TextFieldParser parser = new TextFieldParser(FilePath, SelectedEncoding))
                    {
                        parser.TextFieldType = FieldType.Delimited;

                        parser.Delimiters = new string[] { GetDelimiter() };

                        while (!parser.EndOfData)
                        {
                            try
                            {
                                // LineNumber is the number of the next line to read, so this
                                // branch treats the first line as the header row.
                                if (parser.LineNumber == 1)
                                {
                                    sortedKeys = new List<string>(parser.ReadFields());

                                    foreach (string key in sortedKeys)
                                    {
                                        // A duplicated header name gets one shared list, so values
                                        // from each column with that name are appended to the same
                                        // list.
                                        csvDict[key] = new List<string>();
                                    }
                                }
                                else
                                {
                                    string[] rows = parser.ReadFields();

                                    for (int i = 0; i < rows.Length; i++)
                                    {
                                        // Fields beyond the header count are dropped; a short row
                                        // leaves the remaining columns without an entry, so lists
                                        // can differ in length. If no header has been read yet,
                                        // sortedKeys is null, the comparison is false and the row
                                        // is ignored.
                                        if (i < sortedKeys?.Count)
                                        {
                                            string data = rows[i];
                                            string key = sortedKeys[i];

                                            csvDict[key].Add(data);
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                        }

                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // Example: the path is changed (version 1) and then the delimiter
                            // (version 2) before run 1 finishes; run 1 sees 1 != 2 and discards
                            // its result.
                            if (version == _parseVersion)
                            {
                                _csvDict = csvDict;
                                SortedKeys = sortedKeys;
                            }
                            // Raised even for discarded runs, so the button state always reflects
                            // the current SortedKeys.
                            ContinueCommand.RaiseCanExecuteChanged();
                        });
                    }
                });
            }
            else return Task.CompletedTask;
        }

        #region Commands

        private RelayCommand _searchFileCommand;
        public RelayCommand SearchFileCommand
        {
            get
            {
                return _searchFileCommand ?? (_searchFileCommand = new RelayCommand(() =>
                {
                    OpenFileDialog fd = new OpenFileDialog
                    {
                        Title = Resources.CSVImport,
                        Filter = Resources.CSVFileFilter,
                        DefaultExt = "csv",
                        ValidateNames = true
                    };

                    if (fd.ShowDialog().Value)
                    {
                        FilePath = fd.FileName;
                    }
                }));
            }
        }

        private RelayCommand _continueCommand;
        public RelayCommand ContinueCommand
        {
            get
            {
                return _continueCommand ?? (_continueCommand = new RelayCommand(() =>
                {
                    // Sorts the header list in place with the default string order; this is safe
                    // because the dictionary is keyed by name, not by column position.
                    SortedKeys.Sort();

                    MessengerInstance.Send(new CSVDataMessage
                    {
                        SortedKeys = SortedKeys,
                        CSVDict = _csvDict
                    });
                }, () => SortedKeys?.Count > 1));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
                    Reset();
                });
            }
        }

        #endregion
    }
}
