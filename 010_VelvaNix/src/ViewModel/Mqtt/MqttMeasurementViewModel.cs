/*
 * Presents the live MQTT device received over the messenger. Each LiveMqttDevice message makes the
 * device the Container, hooks its MessageReceived event and sends its GraphValues to initialise
 * the live graph. The Container setter moves the HasFocus flag from the previous device to the new
 * one. Other messages re-send graph values or answer value-settings requests. StartStopCommand
 * toggles logging and stays enabled only while the device allows it.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MqttCommunication.Devices;
using System.ComponentModel;
using System.Windows;

namespace VelvaNix.ViewModel.Mqtt
{
    public class MqttMeasurementViewModel : ViewModelBase
    {
        #region Fields
        private LiveMqttDevice _container;
        private int _selectedIndex;
        private RelayCommand _startStopCommand;
        #endregion

        public MqttMeasurementViewModel()
        {
            MessengerInstance.Register<LiveMqttDevice>(this, (device) =>
            {
                var deviceOrNull = device;
                // A type pattern never matches null, so a null device message lands in default and
                // changes nothing.
                switch (deviceOrNull)
                {
                    case LiveMqttDevice _:
                        {
                            Container = deviceOrNull;
                            // MessageReceived only re-evaluates StartStopCommand, so the button's
                            // enabled state follows the device's CanStartLogging.
                            Container.MessageReceived += OnMessageReceived;
                            MessengerInstance.Send(Container?.GraphValues, "InitMqttLiveSelectedValuesGraph");
                            break;
                        }
                    default:
                        break;
                }
            });

            // Answers a value-settings request with the device's selected control and the current
            // tab index. Nothing is sent while no device is present.
            MessengerInstance.Register<object>(this, ViewModelLocator.MqttValueSettingsToken, (obj) =>
            {
                if (Container != null)
                {
                    MessengerInstance.Send(new Helper.ValueSettingsParameter()
                    {
                        SelectedControl = Container.SelectedControl,
                        SelectedIndex = SelectedIndex
                    });
                }
            });

            // When names or units change, the graph values are sent again so the live graph is
            // rebuilt.
            MessengerInstance.Register<string>(this, "NamesAndUnits", async s =>
            {
                if (Container != null)
                {
                    MessengerInstance.Send(Container.GraphValues, "InitMqttLiveSelectedValuesGraph");
                }
            });

        }

        #region Properties
        public LiveMqttDevice Container
        {
            get => _container;
            set
            {
                // The previous device loses focus before the field changes and the new one gains
                // it afterwards. Assigning the same device keeps focus true, and assigning null
                // only clears focus.
                if (_container != value)
                {
                    if (_container != null)
                        _container.HasFocus = false;
                }

                Set(ref _container, value);

                if (_container != null)
                    _container.HasFocus = true;
            }
        }
        public System.Collections.Generic.List<string> Items
        {
            get
            {
                // Builds a new list from localized resource strings on each read.
                return new System.Collections.Generic.List<string>
                {
                    Properties.Resources.Table,
                    Properties.Resources.Graph,
                    Properties.Resources.RemoteSettings
                };
            }
        }
        public virtual int SelectedIndex
        {
            get { return _selectedIndex; }
            set { Set(ref _selectedIndex, value); }
        }

        public bool IsCommentEditing
        {
            // Always true for live measurements.
            get => true;
        }
        #endregion

        #region Private Methods
        private void OnMessageReceived(object sender, System.EventArgs e)
        {
            // The event may be raised off the UI thread. CheckBeginInvokeOnUI runs the action
            // directly on the UI thread, or queues it there otherwise.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                StartStopCommand?.RaiseCanExecuteChanged();
            });
        }
        #endregion

        #region Commands
        /// <summary>
        /// Starts or stops logging. Once the device reports Stopped, it either asks for confirmation
        /// or reloads the measurement list, depending on the app setting. The command is enabled by
        /// Container.CanStartLogging.
        /// </summary>
        public RelayCommand StartStopCommand
        {
            get
            {
                return _startStopCommand
                    ?? (_startStopCommand = new RelayCommand(() =>
                    {
                        Container.StartStopLogging();

                        // DeviceState is read right after StartStopLogging, so the follow-up runs
                        // only if the device is already Stopped when that call returns.
                        if (Container.DeviceState == CommandCommunication.Types.DeviceState.Stopped)
                        {
                            if (Model.AppSettingsModel.Instance.ShowConfirmWindow)
                                MessengerInstance.Send(Container as IMeasurementContainer, ViewModelLocator.ConfirmMeasurementToken);
                            else
                                MessengerInstance.Send(new object(), "ReloadMeasurements");
                        }
                    }, () => Container != null && Container.CanStartLogging));
            }
        }

        /// <summary>
        /// Each read creates a new command that asks the secondary window to close.
        /// </summary>
        public RelayCommand EditCommentCommand { get => new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseSecondWindow)); }
        #endregion  

    }
}
