/*
 * Edits the user's own address and a logo image stored as Logo.bmp in the database folder. The
 * chosen logo path is held in _selectedIconPath, which starts as the stored file. Loading sets it
 * to a picked file and deleting sets it to null; only saving copies over or deletes the stored
 * file, after which the window is closed. MyIcon renders whichever image is currently chosen.
 */
using ClientModels;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.DataBase;
using VelvaNix.Properties;
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelvaNix.ViewModel
{
    public class EditAddressViewModel : ViewModelBase
    {
        private OwnAddressModel _ownAddress;
        public OwnAddressModel OwnAddress
        {
            get => _ownAddress ?? (_ownAddress = new OwnAddressModel(RepositoryAccess.Repo));
            set => Set(ref _ownAddress, value);
        }
        /// <summary>
        /// Starts at the stored logo path, so saving without a change leaves the file untouched.
        /// </summary>
        private string _selectedIconPath = GetIconFullName();


        /// <summary>
        /// A null path deletes the stored logo, and any other path is copied over it with
        /// overwrite. The stored path itself does nothing.
        /// </summary>
        private void SaveOrDeleteIcon()
        {
            if (_selectedIconPath == null)
                File.Delete(GetIconFullName());
            else
                if (_selectedIconPath != GetIconFullName())
                File.Copy(_selectedIconPath,GetIconFullName(),true);
        }

        private RelayCommand _saveCommand;

        public RelayCommand SaveCommand
        {
            get => _saveCommand ?? (_saveCommand = new RelayCommand(SaveAddressExecute, false));
        }

        /// <summary>
        /// The address is saved first, then the logo; the window is then closed through the cancel
        /// path, which also resets the selection.
        /// </summary>
        private void SaveAddressExecute()
        {
            OwnAddress.SaveToRepo(false);
            SaveOrDeleteIcon();
            CancelExecute();
        }

        private RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute,false));
        }

        /// <summary>
        /// Discards any unsaved logo choice before closing.
        /// </summary>
        private void CancelExecute()
        {
            _selectedIconPath = GetIconFullName();
            MessengerInstance.Send<object>(new object(), ViewModelLocator.closeWindow);
        }
        private RelayCommand _loadIconCommand;
        public RelayCommand LoadIconCommand
        {
            get => _loadIconCommand ?? (_loadIconCommand = new RelayCommand(LoadIconExecute, false));
        }
        private void LoadIconExecute()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog() { InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
            Filter=Resources.ImageFilter, RestoreDirectory = true };
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                _selectedIconPath = openFileDialog.FileName;
                DeleteIconCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(() => MyIcon);
            }
        }
        private RelayCommand _deleteIconCommand;
        public RelayCommand DeleteIconCommand
        {
            get => _deleteIconCommand ?? (_deleteIconCommand = new RelayCommand(DeleteIconExecute, DeleteIconCanExecute));
        }
        /// <summary>
        /// Checks the stored file, not the current selection, so the command stays enabled after a
        /// delete is chosen until it is saved.
        /// </summary>
        private bool DeleteIconCanExecute()
        {
            return File.Exists(GetIconFullName());
        }
        private void DeleteIconExecute()
        {
            _selectedIconPath = null;
            DeleteIconCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => MyIcon);
        }
        public ImageSource MyIcon
        {
            get
            {
                // Null shows no image, either after a delete was chosen or when the file is
                // missing.
                if (_selectedIconPath == null || !File.Exists(_selectedIconPath))
                    return null;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit and releases it, so the stored logo
                // can later be overwritten or deleted. IgnoreImageCache makes a replaced file at
                // the same path be read again.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.UriSource = new Uri(_selectedIconPath);
                image.EndInit();
                return image;
            }
        }
        private static string GetIconFullName()
        {
            var documentPath = SQLDBGeneric.GetDatabasePath();
            // Combine with a single argument returns it unchanged.
            var path = System.IO.Path.Combine(documentPath);
            return System.IO.Path.Combine(path, "Logo.bmp");
        }
    }
}
