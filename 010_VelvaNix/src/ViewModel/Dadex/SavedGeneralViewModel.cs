/*
 * Sub-menu state for a saved measurement: the container arrives on ManagmentToken, SelectedIndex
 * is 0 with no sub-menu open and 1 once value settings are opened, and two commands are gated on
 * that index, the container and an enable flag. Changing index or container re-evaluates the
 * commands, the container refresh going through the dispatcher.
 */
using CommandCommunication.Interface;
using DadexModels.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using Xml2CSharp;

namespace VelvaNix.ViewModel.Dadex
{
    public class SavedGeneralViewModel : ViewModelBase
    {
        #region properties
        private MeasurementDateContainer _container;
        private int _selectedIndex;
        private bool _isEnabled = true;
        #endregion

        #region constructor
        public SavedGeneralViewModel()
        {           
            // Each message on ManagmentToken replaces the container, which refreshes
            // SelectValueCommand through the setter.
            MessengerInstance.Register<MeasurementDateContainer>(this, ViewModelLocator.ManagmentToken, (selectedMeasurement) =>
            Container = selectedMeasurement);

            // Shares the EnableSelectButton token with the live general view model, so one message
            // toggles both value buttons.
            MessengerInstance.Register<bool>(this, "EnableSelectButton", (isEnabled) =>
            {
                _isEnabled = isEnabled;
                SelectValueCommand.RaiseCanExecuteChanged();
            });
        }
        #endregion

        #region properties
        public MeasurementDateContainer Container
        {
            get => _container;
            set
            {
                if(Set(ref _container, value))
                {
                    // Dispatched so the refresh runs on the UI thread; Set returns true only on an
                    // actual change.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => SelectValueCommand.RaiseCanExecuteChanged());
                }               
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            // Private setter: the index changes only through the two commands.
            private set
            {
                if (Set(ref _selectedIndex, value))
                {
                    LeaveSubMenuCommand.RaiseCanExecuteChanged();
                    SelectValueCommand.RaiseCanExecuteChanged();
                }                    
            }
        }
        #endregion

        #region commands
        public RelayCommand LeaveSubMenuCommand => _leaveSubMenuCommand ?? (_leaveSubMenuCommand = new RelayCommand(() =>
        {
            SelectedIndex = 0;
        }, () =>
        {
            return SelectedIndex > 0;
        }));

        /// <summary>
        /// Sends a request on SavedValueSettingsToken, then an action running LeaveSubMenuCommand
        /// on the shared ValueSettingsActionToken so the receiver can close the sub-menu.
        /// Executable with a container and the enable flag, whatever the index.
        /// </summary>
        public RelayCommand SelectValueCommand => _selectValueCommand ?? (_selectValueCommand = new RelayCommand(() =>
        {
            SelectedIndex = 1;
            MessengerInstance.Send(new object(), ViewModelLocator.SavedValueSettingsToken);
            MessengerInstance.Send(new ActionMessage(() => LeaveSubMenuCommand.Execute(null)), ViewModelLocator.ValueSettingsActionToken);
        }, () =>
        {
            return Container != null && _isEnabled;
        }));
        #region privates
        private RelayCommand _leaveSubMenuCommand;
        private RelayCommand _selectValueCommand;
        #endregion
        #endregion
    }
}
