/*
 * Specializes the inherited listening graph by passing it a fixed init name and
 * ViewModelLocator.UpdateLiveSelectedValuesGraph.
 */
namespace VelvaNix.ViewModel.Dadex
{
    public class LiveGraphViewModel : ListeningGraphViewModel
    {
        public LiveGraphViewModel() : base("InitLiveSelectedValuesGraph", ViewModelLocator
            .UpdateLiveSelectedValuesGraph)
        {
        }
    }
}
