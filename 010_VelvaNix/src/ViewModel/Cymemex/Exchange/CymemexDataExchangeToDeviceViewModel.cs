/*
 * Uses the base to-device exchange unchanged within the CYMEMEX namespace.
 */
using VelvaNix.ViewModel.DataExchange;

namespace VelvaNix.ViewModel.Cymemex.Exchange
{
    public class CymemexDataExchangeToDeviceViewModel : DataExchangeToDeviceViewModel
    {
    }
}
