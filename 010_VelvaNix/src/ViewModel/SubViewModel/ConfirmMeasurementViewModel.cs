/*
 * Backs a confirmation window that is shown for a newly received measurement. The container
 * arrives on the ConfirmMeasurement token. The window can attach a site, an employee, a comment or
 * a photo to the measurement, delete it, or accept it. Site and employee choices come back on this
 * class's private tokens and are stored on the container's measurement date. OK and Delete both
 * request a reload of the measurement list and close the window. Any device state change on the
 * current container also closes the window.
 */
using System;
using System.Windows;
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Interface;
using CommandCommunication.Types;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class ConfirmMeasurementViewModel : ViewModelBase
    {
        private IMeasurementContainer _container;
        private bool _showWindow;

        /// <summary>
        /// Token on which the site selection view replies to this window; it is sent inside
        /// SelectSiteMessage.
        /// </summary>
        private static string SiteForNewDadex = "SiteForNewDadex";
        /// <summary>
        /// Public so that the receiving side can register on the same token; this one is used for
        /// MeasurementContainer instances.
        /// </summary>
        public static string CommentForNewDadex = "CommentForNewDadex";
        public static string CommentForNewModbus = "CommentForNewModbus";
        private static string EmployeeForNewDadex = "EmployeeForNewDadex";

        #region Konstruktor

        public ConfirmMeasurementViewModel()
        {
            // Unhooks the previous container before hooking the new one, so a replaced container
            // can no longer close this window and the handler is not attached twice.
            MessengerInstance.Register(this, ViewModelLocator.ConfirmMeasurementToken, (IMeasurementContainer container) =>
            {
                if (Container != null)
                {
                    Container.DeviceStateChanged -= OnDeviceStatusChanged;
                }

                Container = container;
                Container.DeviceStateChanged += OnDeviceStatusChanged;

                // Reads the stored setting back through the property; the setter writes to
                // settings only when the value changes.
                ShowWindow = AppSettingsModel.Instance.ShowConfirmWindow;
            });

            MessengerInstance.Register(this, SiteForNewDadex, (SiteModel site) =>
            {
                // Assumes the current container also implements IMeasurementDateContainer;
                // otherwise the cast throws.
                if (Container != null) ((IMeasurementDateContainer)Container).MeasurementDate.SaveSiteReference(site);
            });

            MessengerInstance.Register(this, EmployeeForNewDadex, (EmployeeModel employee) =>
            {
                if (Container != null) ((IMeasurementDateContainer)Container).MeasurementDate.SaveEmployeeReference(employee);
            });
        }

        #endregion

        #region Properties

        public IMeasurementContainer Container
        {
            get => _container;
            set => Set(ref _container, value);
        }

        public bool ShowWindow
        {
            get => _showWindow;
            set
            {
                if (Set(ref _showWindow, value))
                {
                    AppSettingsModel.Instance.ShowConfirmWindow = _showWindow;
                }
            }
        }

        #endregion

        /// <summary>
        /// Any state change, whatever its value, closes the window. Invoke runs the close on the UI
        /// thread because the event may be raised from another thread.
        /// </summary>
        private void OnDeviceStatusChanged(DeviceState status)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
            });
        }

        #region Commands

        private RelayCommand _okCommand;
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(OkExecute));
            }
        }

        /// <summary>
        /// The reload request is sent before the close, so the list refresh is asked for while the
        /// window is still open.
        /// </summary>
        private void OkExecute()
        {
            MessengerInstance.Send(new object(), ViewModelLocator.ReloadMeasurements);
            MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
        }

        private RelayCommand _deleteCommand;
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(DeleteExecute, CanExecute));
            }
        }

        private void DeleteExecute()
        {
            // Sends the container on the "DeleteMeasurement" token; the delete itself is done by
            // whoever listens on that token.
            MessengerInstance.Send(_container, "DeleteMeasurement");
            OkExecute();
        }

        private RelayCommand _selectSiteForMeasurementCommand;
        public RelayCommand SelectSiteForMeasurementCommand
        {
            get
            {
                return _selectSiteForMeasurementCommand ?? (_selectSiteForMeasurementCommand = new RelayCommand(ShowSiteSelectionView, CanExecute));
            }
        }

        private void ShowSiteSelectionView() => MessengerInstance.Send(new SelectSiteMessage { MessageToken = SiteForNewDadex });

        private RelayCommand _addCommandForMeasurementCommand;
        public RelayCommand AddCommandForMeasurementCommand
        {
            get
            {
                return _addCommandForMeasurementCommand ?? (_addCommandForMeasurementCommand = new RelayCommand(AddCommandForMeasurementExecute, CanExecute));
            }
        }

        private void AddCommandForMeasurementExecute()
        {
            // MeasurementContainer instances get the dadex comment token; every other container
            // type uses the modbus token.
            if (_container is MeasurementContainer)
            {
               MessengerInstance.Send(new AddCommentMessage(CommentForNewDadex)); ;
            }
            else
            {
                MessengerInstance.Send(new AddCommentMessage(CommentForNewModbus));
            }
        }

        private RelayCommand _addFotoForMeasurementCommand;
        public RelayCommand AddFotoForMeasurementCommand
        {
            get
            {
                return _addFotoForMeasurementCommand ?? (_addFotoForMeasurementCommand = new RelayCommand(AddFotoForMeasurementExecute, CanExecute));
            }
        }

        private async void AddFotoForMeasurementExecute()
        {
            // The as-cast passes null when the container does not implement
            // IMeasurementDateContainer.
            ImageModel image = await ImageHelper.GetImageFromDialog(_container as IMeasurementDateContainer);
        }

        private RelayCommand _selectEmployeeForMeasurementCommand;
        public RelayCommand SelectEmployeeForMeasurementCommand
        {
            get
            {
                return _selectEmployeeForMeasurementCommand ?? (_selectEmployeeForMeasurementCommand = new RelayCommand(ShowEmployeeSelectionView, CanExecute));
            }
        }

        private void ShowEmployeeSelectionView() => MessengerInstance.Send(new SelectEmployeeMessage { MessageToken = EmployeeForNewDadex });

        /// <summary>
        /// Every command except OK needs a current container.
        /// </summary>
        private bool CanExecute() => _container != null;

        #endregion
    }
}
