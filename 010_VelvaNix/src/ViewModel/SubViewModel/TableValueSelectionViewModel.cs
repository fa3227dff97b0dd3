/*
 * Same as the graph variant but listens on "TableSelection": each SelectionCallbackMessage swaps
 * in its callbacks and rebuilds both value lists from its SelectedValues.
 */
using VelvaNix.Message;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class TableValueSelectionViewModel : ValueSelectionViewModel
    {
        public TableValueSelectionViewModel()
        {
            MessengerInstance.Register<SelectionCallbackMessage>(this, "TableSelection", msg =>
            {
                _onAddValues = msg.AddValues;
                _onReturn = msg.CallReturn;
                OnSelectedValuesChanged(msg.SelectedValues);
            });
        }
    }
}
