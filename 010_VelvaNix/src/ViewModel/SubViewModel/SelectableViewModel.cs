/*
 * Empty base view model shared by the value selection view models.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class SelectableViewModel : ViewModelBase
    {
    }
}
