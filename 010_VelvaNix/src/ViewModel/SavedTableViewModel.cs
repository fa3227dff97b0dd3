/*
 * A listening table bound to the saved-values token from ViewModelLocator.
 */
using CommandCommunication.SelectedControl;

namespace VelvaNix.ViewModel
{
    public class SavedTableViewModel : ListeningTableViewModel
    {
        public SavedTableViewModel() : base(ViewModelLocator.SavedSelectedValuesTable)
        {
        }
  
    }
}
