/*
 * Edits one MQTT connection held in ConnectionCreator.ConnectionControlModel, with ModelStatus
 * switching between Show and Edit. OK saves to the repository, then runs Cancel, which returns to
 * Show and asks the window to close. Delete asks for confirmation, removes the connection and
 * broadcasts a null device. Subclasses supply the creator from their own messages.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Database;
using MqttCommunication;
using MqttCommunication.Devices;
using MqttCommunication.Interface;
using System.Windows;

namespace VelvaNix.ViewModel.Mqtt
{
    public class MqttSettingsViewModel : ViewModelBase
    {
        #region Fields
        private MqttConnectionCreatorModel _connectionCreator;

        private RelayCommand _okCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _editMqttSettingCommand;
        #endregion

        public MqttSettingsViewModel()
        {
            ConnectionCreator = new MqttConnectionCreatorModel();
        }

        #region Properties
        /// <summary>
        /// Backed by _modelStatus, which is declared at the end of the class and starts as Edit.
        /// The protected setter lets subclasses switch to Show.
        /// </summary>
        public MqttConnectionModelStatus ModelStatus
        {
            get => _modelStatus;
            protected set => Set(ref _modelStatus, value);
        }
        public MqttConnectionCreatorModel ConnectionCreator
        {
            get { return _connectionCreator; }
            set { Set(ref _connectionCreator, value); }
        }
        #endregion

        #region Commands
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand
                    ?? (_okCommand = new RelayCommand(
                        () =>
                        {
                            // Saving comes first because CancelCommand closes the window.
                            ConnectionCreator.ConnectionControlModel.SaveToRepo();

                            CancelCommand.Execute(null);
                        },
                        () =>
                        {
                            if (ConnectionCreator != null && ConnectionCreator.ConnectionControlModel != null)
                            {
                                // WebSocket needs a host and a positive port; TCP needs only a
                                // host; any other transport disables OK. Example: WebSocket with a
                                // host set and port 0 gives false.
                                switch (ConnectionCreator.ConnectionControlModel.Transport)
                                {
                                    case MqttCommunication.Types.Transport.WebSocket:
                                        return !string.IsNullOrEmpty(ConnectionCreator.ConnectionControlModel.Host) && ConnectionCreator.ConnectionControlModel.Port > 0;
                                    case MqttCommunication.Types.Transport.TCP:
                                        return !string.IsNullOrEmpty(ConnectionCreator.ConnectionControlModel.Host);
                                }
                            }
                            // Also reached when the creator or its control model is null.
                            return false;
                        }));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                // A new command is built on each read; it has no can-execute condition.
                return new RelayCommand(
                         () =>
                         {
                             ModelStatus = MqttConnectionModelStatus.Show;

                             MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
                         });
            }
        }
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??
                    (_deleteCommand = new RelayCommand(
                        () =>
                        {
                            // The delete goes ahead on any result other than No.
                            if (MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.No)
                            {
                                ConnectionCreator.ConnectionControlModel.DeleteFromRepo();                                                 

                                // Sends null under the BaseMqttDevice message type on the default
                                // token, so receivers of that type see no device selected.
                                MessengerInstance.Send<MqttCommunication.Devices.BaseMqttDevice>(null);
                            }
                        },
                        () => this != null));
            }
        }
        public RelayCommand EditMqttSettingsCommand
        {
            get
            {
                return _editMqttSettingCommand
                    ?? (_editMqttSettingCommand = new RelayCommand(
                        () => ModelStatus = MqttConnectionModelStatus.Edit,
                        () => ConnectionCreator.ConnectionControlModel.IsSavedInDB && ModelStatus == MqttConnectionModelStatus.Show));
            }
        }
        #endregion
        #region Fields
        private MqttConnectionModelStatus _modelStatus = MqttConnectionModelStatus.Edit;
        #endregion

    }
}
