/*
 * Lets the user save CSV data to a file of their choosing. A BaseCSVCreator arrives through the
 * messenger and is kept until the window closes. The four flags are bound options that are passed
 * to the creator when OK is pressed. The creator's stream is then copied into the chosen file, and
 * the window is always closed afterwards, whether or not a file was picked.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using VelvaNix.Helper;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class CSVExportViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the messenger registration in the constructor and cleared by CancelCommand,
        /// so the OK command must run after a creator has been sent.
        /// </summary>
        private BaseCSVCreator CSVCreator { get; set; }
        private bool _isBusy;
        private bool _allValues = false;
        private bool _selectedValues = false;
        private bool _selectedRange = false;
        private bool _combineDateAndTimeField = false;

        public CSVExportViewModel()
        {
            // Each BaseCSVCreator sent on the default channel replaces the previous one.
            MessengerInstance.Register(this, (BaseCSVCreator csvCreator) =>
            {
                CSVCreator = csvCreator;
            });
        }

        #region Properties

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        public bool AllValues
        {
            get => _allValues;
            set => Set(ref _allValues, value);
        }

        public bool SelectedValues
        {
            get => _selectedValues;
            set => Set(ref _selectedValues, value);
        }

        public bool SelectedRange
        {
            get => _selectedRange;
            set => Set(ref _selectedRange, value);
        }

        public bool CombineDateAndTimeField
        {
            get => _combineDateAndTimeField;
            set => Set(ref _combineDateAndTimeField, value);
        }

        #endregion

        #region Commands

        public RelayCommand OkCommand
        {
            get
            {
                // A new command object is built on every read of the property.
                return new RelayCommand(async () =>
                {
                    SaveFileDialog fd = new SaveFileDialog
                    {
                        Title = Resources.CSVExport,
                        Filter = Resources.CSVFileFilter,
                        DefaultExt = "csv",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        RestoreDirectory = true,
                        ValidateNames = true
                    };

                    if (fd.ShowDialog() == true)
                    {
                        try
                        {
                            IsBusy = true;
                            // Errors from creating the stream, opening the file or copying are
                            // shown in a warning box rather than propagated, and IsBusy is cleared
                            // in finally either way.
                            UIHelper.SetBusyState();
                            using (Stream csvStream = await CSVCreator.GetDataStream(AllValues, SelectedValues, SelectedRange, CombineDateAndTimeField))
                            {
                                using (FileStream fileStream = File.Create(fd.FileName))
                                {
                                    // Rewinds the creator's stream so the copy starts at its first
                                    // byte, wherever the creator left the position after writing.
                                    csvStream.Seek(0, SeekOrigin.Begin);
                                    csvStream.CopyTo(fileStream);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            System.Windows.MessageBox.Show(e.Message, "VelvaNix", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    }
                    // Runs whether the dialog was confirmed or cancelled, so the window closes and
                    // the creator reference is dropped after every OK.
                    CancelCommand.Execute(null);
                });
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Closes the window first and then clears the creator, so a later export needs
                    // a new creator message.
                    MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
                    CSVCreator = null;
                });
            }
        }

        #endregion
    }
}
