/*
 * Builds a graph view model from two base message keys and resets its model whenever an
 * IMRUDeviceModel message arrives.
 */
using CommandCommunication.Interface;

namespace VelvaNix.ViewModel
{
    public class LiveGraphViewModel : ListeningGraphViewModel
    {
        public LiveGraphViewModel() : base("InitLiveSelectedValuesGraph", ViewModelLocator.UpdateLiveSelectedValuesGraph)
        {
            // Registered without a token, so only device messages sent without a token trigger the
            // reset.
            MessengerInstance.Register<IMRUDeviceModel>(this, device => ResetModel());
        }
    }
}
