using GalaSoft.MvvmLight;

namespace VelvaNix.ViewModel.Settings
{
    /// <summary>
    /// DataContext of PlaceholderSelectionView, which AppSettingsViewModel.OpenPlaceholderSelectionCommand
    /// shows next to the opened Word template. Nothing in the program reads or sets anything on it.
    /// </summary>
    public class PlaceholderSelectionViewModel : ViewModelBase
    {
    }
}
