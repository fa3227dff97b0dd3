using CommandCommunication.Interface;
using CommandCommunication.Types;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System.Collections.Generic;

namespace VelvaNix.ViewModel.Modbus
{
    /// <summary>
    /// The live Modbus measurement: it follows the connected Modbus device or bus, starts and
    /// stops its logging with the app's log interval, protocol length and timed measurement, and
    /// answers the value-settings requests for it.
    /// </summary>
    public class ModbusMeasurementViewModel : ViewModelBase
    {
        private BaseLiveModbusDevice _container;
        private int _selectedIndex;
        private RelayCommand _startStopCommand;

        public ModbusMeasurementViewModel()
        {
            MessengerInstance.Register<BaseLiveModbusDevice>(this, device =>
            {
                if (device == null) return;
                Container = device;
                MessengerInstance.Send(Container.GraphValues, "InitModbusLiveSelectedValuesGraph");
            });

            MessengerInstance.Register<object>(this, ViewModelLocator.ModbusValueSettingsToken, obj =>
            {
                if (Container != null)
                {
                    MessengerInstance.Send(new ValueSettingsParameter() { SelectedControl = Container.SelectedControl, SelectedIndex = SelectedIndex });
                }
            });

            MessengerInstance.Register<string>(this, "NamesAndUnits", s =>
            {
                if (Container != null)
                {
                    MessengerInstance.Send(Container.GraphValues, "InitModbusLiveSelectedValuesGraph");
                }
            });
        }

        /// <summary>
        /// Only the device in focus sends its live values to the graph and table.
        /// </summary>
        public BaseLiveModbusDevice Container
        {
            get => _container;
            set
            {
                if (_container != null && _container != value)
                    _container.HasFocus = false;

                if (Set(ref _container, value))
                    StartStopCommand.RaiseCanExecuteChanged();

                if (_container != null)
                    _container.HasFocus = true;
            }
        }

        public List<string> Items => new List<string> { Resources.Table, Resources.Graph, Resources.Extras };

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }

        /// <summary>
        /// Without a timed measurement a protocol that reaches its maximum length is closed and a
        /// new one started, as for the analysers.
        /// </summary>
        private static bool IsMaxProtocolLengthReached(System.DateTime startTime) =>
            !AppSettingsModel.Instance.IsTimedMeasurementAvailable && AppSettingsModel.IsMaxProtocolLengthReached(startTime);

        /// <summary>
        /// Shows the countdown of a timed measurement; when it runs out the device stops logging.
        /// </summary>
        private void OnStartTimedMeasurement(bool start)
        {
            if (!AppSettingsModel.Instance.IsTimedMeasurementAvailable) return;

            MessengerInstance.Send(start
                ? new CounterTimeMessage(AppSettingsModel.Instance.TimedMeasurement, Container.CounterFinished)
                : new CounterTimeMessage(null, null));
        }

        /// <summary>
        /// Connects a disconnected device, starts logging on a connected one, and stops it
        /// otherwise; a stopped protocol is confirmed or the measurement list reloaded, as the
        /// app setting says.
        /// </summary>
        public RelayCommand StartStopCommand => _startStopCommand ?? (_startStopCommand = new RelayCommand(() =>
        {
            var wasLogging = Container.DeviceState == DeviceState.Logging;

            Container.StartStopLogging(IsMaxProtocolLengthReached, () => AppSettingsModel.Instance.LogInterval.TotalMilliseconds, OnStartTimedMeasurement);

            if (wasLogging)
            {
                if (AppSettingsModel.Instance.ShowConfirmWindow)
                    MessengerInstance.Send(Container as IMeasurementContainer, ViewModelLocator.ConfirmMeasurementToken);
                else
                    MessengerInstance.Send(new object(), ViewModelLocator.ReloadMeasurements);
            }
        }, () => Container != null));
    }
}
