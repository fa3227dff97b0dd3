using System.Windows;
using System.Windows.Controls;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel.Cymemex.Selectors
{
    public class CymemexTypeTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both exchange directions share DataExchangeTemplate, and SingleStart shows the live
        /// measurement view. Any other state, and any item that is not a CymemexState, gets
        /// EmptyTemplate. Resources are looked up from the container, so they must be reachable
        /// from it.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement ctrl = container as FrameworkElement;
            if (item is CymemexState type)
            {
                switch (type)
                {
                    case CymemexState.InstrumentToPc:
                        return ctrl.FindResource("DataExchangeTemplate") as DataTemplate;
                    case CymemexState.PcToInstrument:
                        return ctrl.FindResource("DataExchangeTemplate") as DataTemplate;
                    case CymemexState.SingleStart:
                        return ctrl.FindResource("LiveMeasurementTemplate") as DataTemplate;
                    default:
                        return ctrl.FindResource("EmptyTemplate") as DataTemplate;
                }
            }

            return ctrl.FindResource("EmptyTemplate") as DataTemplate;
        }
    }
}
