using CommandCommunication.Interface;

namespace VelvaNix.ViewModel.Dadex
{
    public class LiveGraphViewModel : ListeningGraphViewModel
    {
        public LiveGraphViewModel() : base("InitLiveSelectedValuesGraph", ViewModelLocator
            .UpdateLiveSelectedValuesGraph)
        {
            // Any IMRUDeviceModel message resets the graph, and the device itself is not
            // inspected.
            MessengerInstance.Register<IMRUDeviceModel>(this, device => ResetModel());
        }
    }
}
