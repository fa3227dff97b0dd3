/*
 * Holds the values and the item visibility that a table view shows. It takes both from a
 * SelectedValuesMessage sent under the token given to the constructor, so that several tables can
 * listen to separate streams.
 */
using CommandCommunication.SelectedControl;
using VelvaNix.Message;

namespace VelvaNix.ViewModel
{
    public class ListeningTableViewModel : SubViewModel.SelectableViewModel
    {
        private ItemVisibility _isItemVisible;
        private SelectedValues _selectedValues;

        public CommandCommunication.SelectedControl.ItemVisibility IsItemVisible
        {
            get
            {
                return _isItemVisible;
            }
            set
            {
                Set(ref _isItemVisible, value);
            }
        }

        public SelectedValues SelectedValues
        {
            get
            {
                return _selectedValues;
            }

            private set
            {
                Set(ref _selectedValues, value);
            }
        }

       public ListeningTableViewModel(string token) => MessengerInstance.Register<SelectedValuesMessage>(this, token, OnMessageReceived);

        /// <summary>
        /// Both assignments go through Set, so bindings are notified only for the values that
        /// changed.
        /// </summary>
        private void OnMessageReceived(SelectedValuesMessage msg) {
            SelectedValues = msg.SelectedValues;
            IsItemVisible = msg.ItemVisibility;
        }
    }
}
