/*
 * Shows live selected values in a table, listening on the LiveSelectedValuesTable token that the
 * live measurement view model sends to.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using VelvaNix.Converters;

namespace VelvaNix.ViewModel
{
    public class LiveTableViewModel : ListeningTableViewModel
    {
        public LiveTableViewModel() :
            base(ViewModelLocator.LiveSelectedValuesTable)
        {
        }
    }
}
