/*
 * Tracks which sub-menu of the live measurement screen is open, as SelectedIndex, and gates four
 * commands on that index, the connected device and an enable flag. Messenger registrations feed
 * state in: a broadcast LiveMeasurementContainer supplies the container and device, selection
 * tokens reset the index to 0, and EnableSelectButton toggles the value button. The program and
 * fuel commands build a SelectItemListParameter from controls or fuels and send it out, while the
 * value command sends requests that LiveMeasurementViewModel answers. A change of index or
 * container re-evaluates every command's CanExecute.
 */
using CommandCommunication.Interface;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System.Collections.Generic;
using System.Linq;
using Xml2CSharp;

namespace VelvaNix.ViewModel.Dadex
{
    public class LiveGeneralViewModel : ViewModelBase
    {
        #region properties
        /// <summary>
        /// Copied from each broadcast container; while it is null the connection checks in the
        /// CanExecute lambdas are false.
        /// </summary>
        private IMRUDeviceModel _device;
        protected LiveMeasurementContainer _container;
        /// <summary>
        /// 0 when no sub-menu is open; SelectProgramCommand sets 1, SelectFuelCommand 2 and
        /// SelectValueCommand 3.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// Changed only by the EnableSelectButton message and read only by SelectValueCommand.
        /// </summary>
        private bool _isEnabled = true;
        #endregion

        #region constructor
        public LiveGeneralViewModel()
        {
            // Once a program or fuel choice is broadcast the index returns to 0, so the select
            // commands become executable again and LeaveSubMenuCommand does not.
            MessengerInstance.Register<ISelection>(this, "MeasurementSelected", (selectedMeasurement) => SelectedIndex = 0);
            MessengerInstance.Register<ISelection>(this, "FuelSelected", (selectedMeasurement) => SelectedIndex = 0);

            // Registered without a token, so every LiveMeasurementContainer broadcast lands here;
            // all commands are re-evaluated because their CanExecute reads the container.
            MessengerInstance.Register<LiveMeasurementContainer>(this, (container) =>
            {
                _container = container;
                _device = container.Device;
                RaiseCanExecuteChangedAll();
            });

            MessengerInstance.Register<bool>(this, "EnableSelectButton", (isEnabled) =>
            {
                _isEnabled = isEnabled;
                SelectValueCommand.RaiseCanExecuteChanged();
            });
        }
        #endregion

        #region properties
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // Set returns true only on an actual change, so assigning the same index raises
                // nothing.
                if (Set(ref _selectedIndex, value))
                    RaiseCanExecuteChangedAll();
            }
        }
        #endregion

        #region helper
        private void RaiseCanExecuteChangedAll()
        {
            LeaveSubMenuCommand?.RaiseCanExecuteChanged();
            SelectValueCommand?.RaiseCanExecuteChanged();
            SelectFuelCommand?.RaiseCanExecuteChanged();
            SelectProgramCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Resource model looked up by the device serial and the country formatted as a string;
        /// needs _container to be set.
        /// </summary>
        protected virtual XmlResourceModel GetResources()
        {
            DeviceInfo32 min = _container.DeviceInfo.DeviceInfo;
            var ret = XmlRessourceFactory.Instance
                .GetResourceModelForDevice(min.MIN.Serial, $"{min.Country}");
            return ret;
        }

        /// <summary>
        /// Lazy iterator: nothing runs until enumerated, and each enumeration reads the container
        /// afresh. The container's own control set wins when present, otherwise the device
        /// resources' loader; only IsAvailable controls are yielded.
        /// </summary>
        protected virtual IEnumerable<ControlsSelection> GetControls()
        {
            var controls = _container.MeasurementControl.Controls;
            var controlLoader = (IResourceLoader<Controls>)controls ?? GetResources().ControlLoader;
            foreach (ControlsControl ctrl in controlLoader.XMLFields.Control)
            {
                if (ctrl.IsAvailable)
                {
                    yield return new ControlsSelection(ctrl);
                }
            }
        }

        protected virtual List<Fuel> GetFuels() => GetResources().FuelLoader.XMLFields.Fuel;

        /// <summary>
        /// Items holds the deferred GetControls sequence, so the receiver enumerates it against
        /// whatever container is current at that time.
        /// </summary>
        private SelectItemListParameter GetProgramParameter()
        {
            if (_container == null) return null;
            return new SelectItemListParameter()
            {
                Items = GetControls(),
                Message = "MeasurementSelected",
                OnSelection = null,
                Title = Resources.Measurements
            };
        }

        /// <summary>
        /// Unlike the program list, GetFuels returns a List, so the fuels are read when this
        /// parameter is built.
        /// </summary>
        private SelectItemListParameter GetFuelParameter()
        {
            if (_container == null) return null;
            return new SelectItemListParameter()
            {
                Items = GetFuels(),
                Message = "FuelSelected",
                OnSelection = null,
                Title = Resources.Fuels
            };
        }
        #endregion

        #region commands
        public RelayCommand SelectProgramCommand => _selectProgramCommand ?? (_selectProgramCommand = new RelayCommand(() =>
        {
            // Set before sending, so both select commands turn non-executable while the list is
            // open.
            SelectedIndex = 1;
            MessengerInstance.Send(new SelectControlMessage(GetProgramParameter()));
        }, () =>
        {
            // The connection test short-circuits first, so GetControls is never enumerated before
            // a device arrives; one available control leaves nothing to choose, hence more than
            // one is required.
            return (SelectedIndex == 0 && (_device?.IsConnected ?? false) &&
                GetControls().Count() > 1);
        }));

        public RelayCommand SelectFuelCommand => _selectFuelCommand ?? (_selectFuelCommand = new RelayCommand(() =>
        {
            SelectedIndex = 2;
            MessengerInstance.Send(new SelectParameterMessage(GetFuelParameter()));
        }, () =>
        {
            return (SelectedIndex == 0 && (_device?.IsConnected ?? false) &&
                GetFuels().Count > 1);
        }));

        public RelayCommand LeaveSubMenuCommand => _leaveSubMenuCommand ?? (_leaveSubMenuCommand = new RelayCommand(() =>
        {
            SelectedIndex = 0;
        }, () =>
        {
            return SelectedIndex > 0;
        }));

        /// <summary>
        /// The empty object on ValueSettingsToken is answered by LiveMeasurementViewModel with the
        /// selected control and index; the action lets the receiver close the sub-menu. Unlike the
        /// other select commands it ignores SelectedIndex.
        /// </summary>
        public RelayCommand SelectValueCommand => _selectValueCommand ?? (_selectValueCommand = new RelayCommand(() =>
        {
            SelectedIndex = 3;
            MessengerInstance.Send(new object(), ViewModelLocator.ValueSettingsToken);
            MessengerInstance.Send(new ActionMessage(() => LeaveSubMenuCommand.Execute(null)), ViewModelLocator.ValueSettingsActionToken);
        }, () =>
        {
            return (_device?.IsConnected ?? false) && _isEnabled;
        }));
        #region privates
        private RelayCommand _selectProgramCommand;
        private RelayCommand _selectFuelCommand;
        private RelayCommand _leaveSubMenuCommand;
        private RelayCommand _selectValueCommand;
        #endregion
        #endregion
    }
}
