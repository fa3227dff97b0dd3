/*
 * Base for the Modbus connection dialogs: the dialog edits ConnectionCreator, OK saves its
 * ConnectionModel and closes the window, and Delete removes a stored connection once the user
 * confirms.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using System.Windows;

namespace VelvaNix.ViewModel.Modbus
{
    /// <summary>
    /// Base of the Modbus connection dialogs. A stored connection saves each change itself; a new
    /// one is stored by OKCommand. Saving or deleting a connection reloads the device list.
    /// </summary>
    public class ModbusSettingsViewModel : ViewModelBase
    {
        private ModbusConnectionCreatorModel _connectionCreator;
        private RelayCommand _okCommand;
        private RelayCommand _deleteCommand;

        public ModbusConnectionCreatorModel ConnectionCreator
        {
            get => _connectionCreator;
            set => Set(ref _connectionCreator, value);
        }

        /// <summary>
        /// Saves first, then reuses CancelCommand so that the CloseWindow message closes the
        /// dialog; enabled only while a connection model exists.
        /// </summary>
        public RelayCommand OKCommand => _okCommand ?? (_okCommand = new RelayCommand(() =>
        {
            ConnectionCreator.ConnectionModel.SaveToRepo();
            CancelCommand.Execute(null);
        }, () => ConnectionCreator?.ConnectionModel != null));

        public RelayCommand CancelCommand => new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow));

        public RelayCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(() =>
        {
            // Deletion runs for any answer other than No.
            if (MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
            {
                ConnectionCreator.ConnectionModel.DeleteFromRepo();
                // Sends a null live Modbus device to its subscribers; ModbusMeasurementViewModel
                // ignores a null device.
                MessengerInstance.Send<BaseLiveModbusDevice>(null);
            }
        }, () => ConnectionCreator?.ConnectionModel?.IsSavedInDB == true));
    }
}
