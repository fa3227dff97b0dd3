/*
 * Drives a device submenu: a message of type T sets Device, and a bool on "EnableSelectButton"
 * enables or disables selection. SelectValueCommand opens the submenu, with SelectedIndex 1, sends
 * an empty object on MessageToken and passes a way back out on ValueSettingsActionToken.
 * LeaveSubMenuCommand goes back to index 0 and sends the device's graph values to re-initialise
 * the live graph. Every change of Device or SelectedIndex re-evaluates both commands on the UI
 * thread.
 */
using GalaSoft.MvvmLight;
using MqttCommunication.Devices;

namespace VelvaNix.ViewModel.Mqtt
{
    public class MqttGeneralViewModel<T> : ViewModelBase
    {
        private string _token;

        public MqttGeneralViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<T>(this, device => Device = device);
            MessengerInstance.Register<bool>(this, "EnableSelectButton", isEnabled => {
                                                                                        _isEnabled = isEnabled;
                                                                                        SelectValueCommand.RaiseCanExecuteChanged();
                                                                                        });
        }

        private bool _isEnabled = true;

        public string MessageToken { get; }

        private T _device;

        public T Device
        {
            get => _device;
            set
            {
                if (Set(ref _device, value))
                {
                    CommandsRaiseCanExecuteChanged();
                }
            }
        }

        private void CommandsRaiseCanExecuteChanged() =>
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => {
                LeaveSubMenuCommand.RaiseCanExecuteChanged();
                SelectValueCommand.RaiseCanExecuteChanged();
            });

        private int _selectedIndex;
        public int SelectedIndex
        {
            get => _selectedIndex;
            private set {
                if (Set(ref _selectedIndex, value))
                    {
                    CommandsRaiseCanExecuteChanged();
                }
            }
        }

        private GalaSoft.MvvmLight.Command.RelayCommand _leaveSubMenuCommand; public GalaSoft.MvvmLight.Command.RelayCommand LeaveSubMenuCommand { get => _leaveSubMenuCommand ?? (_leaveSubMenuCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => {
            SelectedIndex = 0;
            // Device must be a BaseMqttDevice here, since the result of the as cast is used
            // directly.
            MessengerInstance.Send((Device as MqttCommunication.Devices.BaseMqttDevice).GraphValues, "InitMqttLiveSelectedValuesGraph");
        }, () => SelectedIndex > 0)); }
        private GalaSoft.MvvmLight.Command.RelayCommand _selectValueCommand; public GalaSoft.MvvmLight.Command.RelayCommand SelectValueCommand { get => _selectValueCommand ?? (_selectValueCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() => {
            SelectedIndex = 1;
            MessengerInstance.Send(new object(), MessageToken);
            // Hands over an action that leaves the submenu, so the value settings view can close
            // it.
            MessengerInstance.Send(new VelvaNix.Message.ActionMessage(() => LeaveSubMenuCommand.Execute(null)), ViewModelLocator.ValueSettingsActionToken);
        }, () => Device != null && _isEnabled)); }
    }
}
