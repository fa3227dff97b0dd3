/*
 * Edits the user's own address together with a logo image that is stored as Logo.bmp in the
 * database folder. The chosen icon is tracked only as a path. It starts at the stored logo file,
 * is replaced by a file chosen in the dialog, and becomes null when the icon is removed. MyIcon
 * renders whatever the current path points to. Saving writes the address, then converts the chosen
 * image into the stored bitmap or deletes that bitmap, and finally runs Cancel. Cancel resets the
 * path to the stored logo and sends a close-window message.
 */
using System;
using System.IO;
using System.Windows.Media;
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Properties;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Windows.Media.Imaging;

namespace VelvaNix.ViewModel.Management
{
    public class EditAddressViewModel : ViewModelBase
    {
        private OwnAddressModel _ownAddress;

        public OwnAddressModel OwnAddress
        {
            // Lazily creates a fresh model bound to the repository when none has been assigned.
            get { return _ownAddress ?? (_ownAddress = new OwnAddressModel(RepositoryAccess.Repo)); }
            set { Set(ref _ownAddress, value); }
        }

        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _loadIconCommand;
        private RelayCommand _deleteIconCommand;

        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new RelayCommand(() =>
                       {
                           OwnAddress.SaveToRepo();
                           SaveOrDeleteIcon();
                           // Cancel is reused after saving to reset the icon path and close the
                           // window.
                           CancelCommand?.Execute(null);
                       }));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ??
                       (_cancelCommand = new RelayCommand(() =>
                       {
                           // Resetting to the stored file discards any unsaved icon choice, so the
                           // next time the view opens it shows the saved logo.
                           _selectedIconPath = GetIconFullName();
                           MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
                       }));
            }
        }

        /// <summary>
        /// Starts at the stored logo path whether or not that file exists. A value of null means
        /// the user removed the icon.
        /// </summary>
        private string _selectedIconPath = GetIconFullName();
        public RelayCommand LoadIconCommand
        {
            get
            {
                return _loadIconCommand ??
                       (_loadIconCommand = new RelayCommand(() =>
                       {
                           var dlg = new OpenFileDialog
                           {
                               InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                               Filter = Resources.ImageFilter,
                               RestoreDirectory = true
                           };

                           if (dlg.ShowDialog() == DialogResult.OK)
                           {
                               _selectedIconPath = dlg.FileName;
                               DeleteIconCommand.RaiseCanExecuteChanged();
                               // MyIcon builds a new image from the path on every read, so raising
                               // the change makes the view reload it.
                               RaisePropertyChanged(() => MyIcon);
                           }
                       }));
            }
        }

        /// <summary>
        /// Provides the binding for the Icon
        /// </summary>
        public ImageSource MyIcon
        {
            get
            {
                // A path to a missing file shows no image rather than failing to load.
                if (_selectedIconPath == null || !File.Exists(_selectedIconPath))
                    return null;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not held open while
                // Logo.bmp is later overwritten or deleted. IgnoreImageCache stops an older
                // decoded copy of the same URI from being reused.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache; //to avoid caching
                image.UriSource = new Uri(_selectedIconPath);
                image.EndInit();

                return image;
            }
        }

        public RelayCommand DeleteIconCommand
        {
            get
            {
                return _deleteIconCommand ??
                       (_deleteIconCommand = new RelayCommand(() =>
                       {
                           _selectedIconPath = null;
                           DeleteIconCommand.RaiseCanExecuteChanged();
                           RaisePropertyChanged(() => MyIcon);
                       }, () => File.Exists(GetIconFullName())));
            }
        }

		private static string GetIconFullName()
		{
			string folder = SQLDBGeneric.GetDatabasePath();
			return Path.Combine(folder, "Logo.bmp");
		}

		private void SaveOrDeleteIcon()
		{
            // A null path deletes the stored logo. Any other path is decoded and re-saved as a BMP
            // over Logo.bmp. A path equal to the stored file matches no case and leaves it
            // untouched.
            switch (_selectedIconPath)
            {
                case null:
                    File.Delete(GetIconFullName());
                    return;
                case string _ when _selectedIconPath != GetIconFullName():
                    System.Drawing.Image image = System.Drawing.Image.FromFile(_selectedIconPath);
                    image.Save(GetIconFullName(), System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
            }
        }
	}
}
