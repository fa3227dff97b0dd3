using GalaSoft.MvvmLight;

namespace VelvaNix.ViewModel.DataExchange
{
    /// <summary>
    /// The data storage page: SelectedIndex is its open tab, 0 from the instrument, 1 to the
    /// instrument.
    /// </summary>
    public class DataExchangeGeneralViewModel : ViewModelBase
    {
        private int _selectedIndex;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }
    }
}
