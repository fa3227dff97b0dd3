/*
 * Backs the dialog that confirms a backup. The target folder starts as the stored backup path, can
 * be changed through a folder browser, and the OK command passes it to
 * BackupHelper.CreateBackupAsync. While the backup runs, the shared _isBackingUp flag disables OK,
 * No, Cancel and Search through their can-execute checks, and IsBackingUp re-queries the stored
 * commands. A successful backup closes the window by running NoCommand, which sends the
 * CloseWindow message. A failed one leaves the window open with the commands enabled again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Helper;
using VelvaNix.Model;
using System;
using System.Windows.Forms;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class ConfirmBackupWindowModel : ViewModelBase
    {
        #region Fields

        private bool _isBackingUp;

        private string _path;

        private RelayCommand _okCommand;

        private RelayCommand _noCommand;

        private RelayCommand _searchCommand;

        #endregion

        public ConfirmBackupWindowModel()
        {
            Path = AppSettingsModel.Instance.BackupPath;

            // Backuppath not set
            if (string.IsNullOrEmpty(Path))
            {
                try
                {
                    if (!System.IO.Directory.Exists(Path))
                        System.IO.Directory.CreateDirectory(Path);
                }
                catch
                {
                    // Any exception from the directory calls leaves Path null. OKCommand treats
                    // null and empty alike, so it stays disabled until a folder is chosen.
                    Path = null;
                }
            }
        }

        #region Properties

        public string Path
        {
            get { return _path; }
            set
            {
                // Set returns true only when the value changed, so OK re-checks its path condition
                // only then.
                if (Set(ref _path, value))
                    OKCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region Privat Methods

        /// <summary>
        /// Called with true before the backup and with false after it. CancelCommand is not
        /// notified here because its getter returns a new instance on each read.
        /// </summary>
        private void IsBackingUp(bool backup = true)
        {
            _isBackingUp = backup;
            OKCommand?.RaiseCanExecuteChanged();
            NoCommand?.RaiseCanExecuteChanged();
            SearchCommand?.RaiseCanExecuteChanged();
        }

        #endregion

        #region Commands

        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(async () =>
                {
                    IsBackingUp();
                    var success = await BackupHelper.CreateBackupAsync(Path);
                    IsBackingUp(false);
                    if (success)
                    {
                        // Closing reuses NoCommand instead of sending the message again. On
                        // failure the window stays open.
                        NoCommand.Execute(null);
                    }
                }, () => !string.IsNullOrEmpty(Path) && !_isBackingUp));
            }
        }

        public RelayCommand NoCommand
        {
            get
            {
                return _noCommand ?? (_noCommand = new RelayCommand(() => MessengerInstance.Send<object>(null, ViewModelLocator.CloseWindow),
                    () => !_isBackingUp));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow),
                    () => !_isBackingUp);
            }
        }

        public RelayCommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new RelayCommand(() =>
                {
                    // The dialog opens at the current Path. Only an OK result writes the chosen
                    // folder back, and the Path setter then re-enables OK for a non-empty folder.
                    var fbd = FileHelper.OpenFolderBrowserDialog(Path);
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        Path = fbd.SelectedPath;
                    }
                },() => !_isBackingUp));
            }
        }

        #endregion
    }
}
