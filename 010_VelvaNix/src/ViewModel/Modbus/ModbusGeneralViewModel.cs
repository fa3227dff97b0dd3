using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;
using VelvaNix.Message;

namespace VelvaNix.ViewModel.Modbus
{
    /// <summary>
    /// Switches a Modbus device view (live or saved, by T) between the device page (index 0) and
    /// the value selection (index 1). The value settings are asked for on MessageToken, which the
    /// live or saved measurement view model answers.
    /// </summary>
    public class ModbusGeneralViewModel<T> : ViewModelBase where T : ModbusDevice
    {
        private T _device;
        private int _selectedIndex;
        private RelayCommand _leaveSubMenuCommand;
        private RelayCommand _selectValueCommand;

        public ModbusGeneralViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<T>(this, device => Device = device);
        }

        public string MessageToken { get; }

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

        public int SelectedIndex
        {
            get => _selectedIndex;
            private set
            {
                if (Set(ref _selectedIndex, value))
                {
                    CommandsRaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Device is set from messenger callbacks, so the refresh goes to the UI thread.
        /// </summary>
        private void CommandsRaiseCanExecuteChanged() =>
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LeaveSubMenuCommand.RaiseCanExecuteChanged();
                SelectValueCommand.RaiseCanExecuteChanged();
            });

        /// <summary>
        /// Back on the device page its graph is drawn again with the device's graph values.
        /// </summary>
        public RelayCommand LeaveSubMenuCommand => _leaveSubMenuCommand ?? (_leaveSubMenuCommand = new RelayCommand(() =>
        {
            SelectedIndex = 0;
            MessengerInstance.Send(Device?.GraphValues, Device is BaseSavedModbusDevice ? "InitModbusSavedSelectedValuesGraph" : "InitModbusLiveSelectedValuesGraph");
        }, () => SelectedIndex > 0));

        public RelayCommand SelectValueCommand => _selectValueCommand ?? (_selectValueCommand = new RelayCommand(() =>
        {
            SelectedIndex = 1;
            MessengerInstance.Send(new object(), MessageToken);
            // The value settings leave the sub menu through this callback when they are done.
            MessengerInstance.Send(new ActionMessage(() => LeaveSubMenuCommand.Execute(null)), ViewModelLocator.ValueSettingsActionToken);
        }, () => Device != null));
    }
}
