/*
 * Runs the final step of a CSV import with the importer chosen in the selection step. Replace asks
 * for confirmation, removes the old records and then imports. OK only imports. A successful import
 * closes the window. One shared flag disables Replace, OK and Cancel while an import is running
 * and enables them again when it ends, even if it fails.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.CSVServices;
using VelvaNix.Helper;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class CSVImportViewModel : ViewModelBase
    {
        public CSVImportViewModel()
        {
            // Each CSVImporter sent on the default channel becomes the importer for the next
            // command.
            MessengerInstance.Register(this, (CSVImporter csvImporter) =>
            {
                Importer = csvImporter;
            });
        }

        #region Properties

        private CSVImporter _importer;
        public CSVImporter Importer
        {
            get => _importer;
            set => Set(ref _importer, value);
        }

        #endregion

        #region Commands

        private bool _canExecute = true;
        /// <summary>
        /// Reading each command property here also creates the command if it does not exist yet, so
        /// the refresh always reaches all three.
        /// </summary>
        private void ButtonsCanExecute(bool canExecute)
        {
            _canExecute = canExecute;
            ReplaceCommand?.RaiseCanExecuteChanged();
            OkCommand?.RaiseCanExecuteChanged();
            CancelCommand?.RaiseCanExecuteChanged();
        } 

        private RelayCommand _replaceCommand;
        public RelayCommand ReplaceCommand
        {
            get
            {
                return _replaceCommand ?? (_replaceCommand = new RelayCommand(async () =>
                {
                    DialogResult result = MessageBox.Show(Resources.OldAreDeleted, "VelvaNix", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    // Cancelling the warning leaves both the data and the buttons unchanged.
                    if (result == DialogResult.Cancel) return;

                    try
                    {
                        ButtonsCanExecute(false);

                        // Deletion must finish before the import starts; if it throws, the import
                        // is skipped and finally enables the buttons again.
                        await Importer.DeleteOldAsync();
                        await ImportDataAsync();
                    }
                    finally
                    {
                        ButtonsCanExecute(true);
                    }
                }, () => _canExecute));
            }
        }
        private async Task ImportDataAsync()
        {
            await Importer?.ImportAsync();

            // Reached only after the import completes without an exception, so a failed import
            // keeps the window open.
            Cancel();
        }

        public RelayCommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(async () =>
                {
                    try
                    {
                        ButtonsCanExecute(false);

                        UIHelper.SetBusyState();
                        await ImportDataAsync();
                    }
                    finally
                    {
                        ButtonsCanExecute(true);
                    }
                }, () => _canExecute));
            }
        }
        private RelayCommand _okCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                // Also gated by _canExecute, so the window cannot be closed from here while an
                // import is running.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => Cancel(), () => _canExecute));
            }
        }
        private RelayCommand _cancelCommand;
        private void Cancel() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);

        #endregion
    }
}
