using GalaSoft.MvvmLight;

namespace VelvaNix.ViewModel.DataExchange
{
    /// <summary>
    /// The page that sends sites to the instrument. Its parts are the locator's
    /// CustomerListToInstrument, SiteToInstrument and SiteToInstrumentList (the Cymemex ones in
    /// Cymemex mode), which do the work; the page itself holds no state.
    /// </summary>
    public class DataExchangeToDeviceViewModel : ViewModelBase
    {
    }
}
