/*
 * Value selection bound to the "GraphSelection" token: each SelectionCallbackMessage replaces both
 * callbacks and rebuilds the selected and selectable lists from the message.
 */
using VelvaNix.Message;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class GraphValueSelectionViewModel : ValueSelectionViewModel
    {
        public GraphValueSelectionViewModel()
        {
            MessengerInstance.Register<SelectionCallbackMessage>(this, "GraphSelection", msg =>
            {
                _onAddValues = msg.AddValues;
                _onReturn = msg.CallReturn;
                OnSelectedValuesChanged(msg.SelectedValues);
            });
        }
    }
}
