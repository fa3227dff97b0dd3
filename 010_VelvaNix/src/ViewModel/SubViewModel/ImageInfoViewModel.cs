/*
 * Shows and manages the photos attached to one measurement date, either a dadex measurement
 * container or a saved modbus device. The message token is chosen by the creator, so several
 * instances can listen on separate channels. A received container replaces the current one and
 * reloads the image list. Adding or deleting a photo reloads it again. Changes to the list, the
 * selection or the index refresh the enabled state of the dependent commands.
 */
using VelvaNix.Message;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ClientModels.Models;
using System;
using SELROVIA.Modbus.Devices;
using VelvaNix.Helper;
using ClientModels.Models.Measurement;
using ClientModels.Interfaces;
using DatabaseClasses;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class ImageInfoViewModel : ViewModelBase
    {
        private IMeasurementDateContainer _container = null;
        private AllMeasurementImages _images = null;
        private MeasurementImage _selectedImage = null;
        private int _selectedIndex;

        public ImageInfoViewModel(string messageToken)
        {
            // Must be set before the registrations below, because they subscribe on this token.
            MessageToken = messageToken;

            MessengerInstance.Register(this, MessageToken, (DadexModels.Model.MeasurementDateContainer selectedMeasurement) =>
            {
                // A null selection is ignored, so the previous container and images stay shown.
                if (selectedMeasurement != null)
                {
                    _container = selectedMeasurement;
                    UpdateImages();
                }
            });

            MessengerInstance.Register(this, MessageToken, (BaseSavedModbusDevice device) =>
            {
                if (device != null)
                {
                    _container = device;
                    UpdateImages();
                }
            });
        }

        #region Properties

        public string MessageToken { get; private set; }

        public AllMeasurementImages Images
        {
            get => _images;
            set
            {
                if (Set(ref _images, value))
                {
                    ShowImageCommand.RaiseCanExecuteChanged();
                    DeleteImageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MeasurementImage SelectedImage
        {
            get => _selectedImage;
            set
            {
                if (Set(ref _selectedImage, value))
                {
                    ShowImageCommand.RaiseCanExecuteChanged();
                    DeleteImageCommand.RaiseCanExecuteChanged();
                    NextImageCommand.RaiseCanExecuteChanged();
                    LastImageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (Set(ref _selectedIndex, value))
                {
                    ShowImageCommand.RaiseCanExecuteChanged();
                    DeleteImageCommand.RaiseCanExecuteChanged();
                    NextImageCommand.RaiseCanExecuteChanged();
                    LastImageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a new image collection from the container's measurement date, so the Images
        /// setter always sees a new instance and refreshes its commands; it needs a non-null
        /// container.
        /// </summary>
        private void UpdateImages() => Images = new AllMeasurementImages(_container.MeasurementDate);

        #region Commands
        private RelayCommand _addFotoCommand;
        private RelayCommand _showImageCommand;
        private RelayCommand _showInFolderCommand;
        private RelayCommand _deleteImageCommand;
        private RelayCommand _nextImageCommand;
        private RelayCommand _lastImageCommand;

        public RelayCommand AddFotoCommand
        {
            get
            {
                return _addFotoCommand ?? (_addFotoCommand = new RelayCommand(async () =>
                {
                    // Without a container there is nothing to attach a photo to, so the dialog is
                    // not opened.
                    if (_container == null) return;
                    ImageModel image = await ImageHelper.GetImageFromDialog(_container);
                    UpdateImages();
                }));
            }
        }

        public RelayCommand ShowImageCommand
        {
            get
            {
                return _showImageCommand ?? (_showImageCommand = new RelayCommand(() =>
                {
                    // Enabled whenever the collection has any image, so SelectedImage may still be
                    // null when this is sent.
                    MessengerInstance.Send(new SelectedImageMessage(SelectedImage));
                }, () => Images?.MeasurementImages?.Count > 0));
            }
        }

        public RelayCommand ShowInFolderCommand
        {
            get
            {
                return _showInFolderCommand ?? (_showInFolderCommand = new RelayCommand(() =>
                {
                    if (SelectedImage == null) return;
                    // Binds the image to the current container's blob repository before its
                    // ImageUrl is read.
                    SelectedImage.Repo = _container.BlobRepo;
                    string path = SelectedImage.Image.ImageUrl;
                    // Opens Windows Explorer with the file at that path highlighted.
                    System.Diagnostics.Process.Start("explorer.exe", "/select," + path);
                }, () => Images?.MeasurementImages?.Count > 0));
            }
        }

        public RelayCommand DeleteImageCommand
        {
            get
            {
                return _deleteImageCommand ?? (_deleteImageCommand = new RelayCommand(() =>
                {
                    SelectedImage.Repo = _container.BlobRepo;
                    // The path is captured before the repository delete so the local file can
                    // still be found afterwards.
                    string path = SelectedImage.Image.ImageUrl;
                    bool deleted = SelectedImage.DeleteFromRepo(true);

                    if (deleted)
                    {
                        try
                        {
                            // Failure to remove the local copy is ignored; the repository delete
                            // already succeeded.
                            System.IO.File.Delete(path);
                        }
                        catch (Exception) { }

                        // The list is reloaded only when the repository reports a successful
                        // delete.
                        UpdateImages();
                    }
                }, () => SelectedImage != null));
            }
        }

        public RelayCommand NextImageCommand
        {
            get
            {
                return _nextImageCommand ?? (_nextImageCommand = new RelayCommand(() =>
                {
                    SelectedIndex++;
                }, () => SelectedIndex < Images?.MeasurementImages?.Count - 1));
            }
        }

        public RelayCommand LastImageCommand
        {
            get
            {
                return _lastImageCommand ?? (_lastImageCommand = new RelayCommand(() =>
                {
                    SelectedIndex--;
                }, () => SelectedIndex > 0));
            }
        }

        #endregion
    }
}
