/*
 * Listening table view model built with the token on which live table values are published.
 */
namespace VelvaNix.ViewModel.Dadex
{
    public class LiveTableViewModel : ListeningTableViewModel
    {
        public LiveTableViewModel() : base(ViewModelLocator.LiveSelectedValuesTable)
        {
        }       
    }
}
