/*
 * Chooses which DataTemplate WPF applies to a content or list item by mapping the item's runtime
 * value to a resource key; the value is a device type, a bool, an enum or an int page number. Each
 * selector casts the container to FrameworkElement and calls FindResource, so the key is resolved
 * from that element up through its ancestors and then the application resources. A key such as
 * TableTemplate can therefore name different templates depending on where the selector is used,
 * and the XAML hosting a selector must define every key it can return. Values that match no case
 * fall back to a fixed key per selector. Only MyDataTemplateSelector has a side effect: it
 * broadcasts the page number through the MVVM Light messenger.
 */
using GalaSoft.MvvmLight.Ioc;
using SELROVIA.Modbus.Devices;
using VelvaNix.ViewModel;
using VelvaNix.ViewModel.DataExchange;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Selector
{
    /// <summary>
    /// Picks the row template for a Modbus list: a LiveModbusDevice gets the single-device layout
    /// and a LiveModbusBus gets the multi-device one.
    /// </summary>
    public class ModbusItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container must be a FrameworkElement, otherwise element is null and FindResource
            // throws; FindResource also throws when no resource with the key is in scope.
            FrameworkElement element = container as FrameworkElement;
            // Cases are tested in order and the first type match wins; null or any other type
            // falls to default and gets the single-device template.
            switch (item)
            {
                case LiveModbusDevice device:
                    return element.FindResource("SingleDeviceTemplate") as DataTemplate;
                case LiveModbusBus bus:
                    return element.FindResource("MultiDeviceTemplate") as DataTemplate;
                default:
                    return element.FindResource("SingleDeviceTemplate") as DataTemplate;
            }
        }
    }

    /// <summary>
    /// Switches between two list templates depending on a bool item.
    /// </summary>
    public class CommercialTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // True gives CommercialListView and false gives ConnectDeviceListView; null or a
            // non-bool item falls back to CommercialListView.
            if (item is bool question)
            {
                return question ? element.FindResource("CommercialListView") as DataTemplate
                    : element.FindResource("ConnectDeviceListView") as DataTemplate;
            }
            else
                return element.FindResource("CommercialListView") as DataTemplate;
        }
    }

    /// <summary>
    /// Same mapping as SelectedControlTemplateSelector, except that Graph resolves to
    /// SavedRingGapTemplate instead of RingGapTemplate.
    /// </summary>
    public class SavedSelectedControlTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // Starts at Table, so a null or non-enum item shows the table.
            CommandCommunication.SelectedControl.ItemVisibility page = CommandCommunication.SelectedControl.ItemVisibility.Table;
            if (item is CommandCommunication.SelectedControl.ItemVisibility)
                page = (CommandCommunication.SelectedControl.ItemVisibility)item;

            switch (page)
            {
                case CommandCommunication.SelectedControl.ItemVisibility.Table:
                    return element.FindResource("TableTemplate") as DataTemplate;
                case CommandCommunication.SelectedControl.ItemVisibility.Graph:
                    return element.FindResource("SavedRingGapTemplate") as DataTemplate;
                case CommandCommunication.SelectedControl.ItemVisibility.Zeroing:
                    return element.FindResource("ZeroingTemplate") as DataTemplate;
                // Reached for enum values outside the three named members, such as an integer cast
                // to ItemVisibility.
                default:
                    return element.FindResource("TableTemplate") as DataTemplate;
            }
        }
    }
    
    /// <summary>
    /// Maps page numbers 0, 1 and 2 to the resources First, Second and Third.
    /// </summary>
    public class GeneralTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // A null or non-int item leaves page at 0. An item of 5 misses every case and also
            // yields First.
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("First") as DataTemplate;
                case 1:
                    return element.FindResource("Second") as DataTemplate;
                case 2:
                    return element.FindResource("Third") as DataTemplate;
                default:
                    return element.FindResource("First") as DataTemplate;
            }
        }
    }

    /// <summary>
    /// Chooses the table, ring-gap graph or zeroing template from the selected control's
    /// ItemVisibility value.
    /// </summary>
    public class SelectedControlTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            // Only an ItemVisibility item enters the switch; anything else, including null, gets
            // TableTemplate.
            if (item is CommandCommunication.SelectedControl.ItemVisibility page)
                switch (page)
                {
                    case CommandCommunication.SelectedControl.ItemVisibility.Table:
                        return element.FindResource("TableTemplate") as DataTemplate;
                    case CommandCommunication.SelectedControl.ItemVisibility.Graph:
                        return element.FindResource("RingGapTemplate") as DataTemplate;
                    case CommandCommunication.SelectedControl.ItemVisibility.Zeroing:
                   
                        return element.FindResource("ZeroingTemplate") as DataTemplate;
                    default:
                        return element.FindResource("TableTemplate") as DataTemplate;
                }
            else
                return element.FindResource("TableTemplate") as DataTemplate;
        }
    }

    /// <summary>
    /// Shows either the address display or the edit form, depending on AddressEditViewModus.
    /// </summary>
    public class AddressEditTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            ViewModel.Management.AddressEditViewModus page = ViewModel.Management.AddressEditViewModus.Address;
            if (item is ViewModel.Management.AddressEditViewModus)
                page = (ViewModel.Management.AddressEditViewModus)item;

            // Values other than Address and Edit leave the switch without returning and reach the
            // Address fallback below.
            switch (page)
            {
                case ViewModel.Management.AddressEditViewModus.Address:
                    return element.FindResource("Address") as DataTemplate;
                case ViewModel.Management.AddressEditViewModus.Edit:
                    return element.FindResource("Edit") as DataTemplate;
            }

            return element.FindResource("Address") as DataTemplate;
        }
    }

    /// <summary>
    /// Maps pages 0 to 3 to the live measurement, control list, select list and value settings
    /// templates.
    /// </summary>
    public class LiveViewSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item is int page)
                switch (page)
                {
                    case 0:
                        return element.FindResource("LiveMeasurementTemplate") as DataTemplate;
                    case 1:
                        return element.FindResource("SelectControlListView") as DataTemplate;
                    case 2:
                        return element.FindResource("SelectListTemplate") as DataTemplate;
                    case 3:
                        return element.FindResource("ValueSettingsTemplate") as DataTemplate;
                    // An int outside 0 to 3 gets TableTemplate, while a non-int item takes the
                    // else branch and gets LiveMeasurementTemplate. For example, 4 gives the table
                    // and null gives the live measurement view.
                    default:
                        return element.FindResource("TableTemplate") as DataTemplate;
                }
            else
                return element.FindResource("LiveMeasurementTemplate") as DataTemplate;
        }
    }
    
    /// <summary>
    /// Has two pages: 0 is the measurement view and 1 is the value settings. Every other value, and
    /// any non-int item, falls through to MeasurementTemplate.
    /// </summary>
    public class ModbusGeneralTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("MeasurementTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("ValueSettingsTemplate") as DataTemplate;
            }
            return element.FindResource("MeasurementTemplate") as DataTemplate;
        }
    }
    
    /// <summary>
    /// Page 0 is the table selection, 1 the graph selection and 2 the select list; other values
    /// fall back to the table selection.
    /// </summary>
    public class ValueSettingsTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("TableSelectionTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("GraphSelectionTemplate") as DataTemplate;
                case 2:
                    return element.FindResource("SelectListTemplate") as DataTemplate;
                default:
                    return element.FindResource("TableSelectionTemplate") as DataTemplate;
            }
        }
    }
    
    /// <summary>
    /// Picks the device-list template for the protocol chosen in DataExchangeDeviceListViewModel.
    /// </summary>
    public class ModbusDadexTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            // Dadex is the fallback both for enum values without a case and for items that are not
            // a ProtocolType.
            if (item is DataExchangeDeviceListViewModel.ProtocolType page)
                switch (page)
                {
                    case DataExchangeDeviceListViewModel.ProtocolType.eDadex:
                        return element.FindResource("DadexTemplate") as DataTemplate;
                    case DataExchangeDeviceListViewModel.ProtocolType.eModbus:
                        return element.FindResource("ModbusTemplate") as DataTemplate;
                    case DataExchangeDeviceListViewModel.ProtocolType.eMqtt:
                        return element.FindResource("MqttTemplate") as DataTemplate;
                    default:
                        return element.FindResource("DadexTemplate") as DataTemplate;
                }
            else
                return element.FindResource("DadexTemplate") as DataTemplate;
        }

    }

    /// <summary>
    /// Page 0 is the table, 1 the graph and 2 the settings; anything else shows the table.
    /// </summary>
    public class ModbusTemplateSelector : DataTemplateSelector
    {

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("TableTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("GraphTemplate") as DataTemplate;
                case 2:
                    return element.FindResource("SettingsTemplate") as DataTemplate;
                default:
                    return element.FindResource("TableTemplate") as DataTemplate;
            }
        }
    }

    /// <summary>
    /// Chooses the ribbon content for the main sections: live measurement, data storage or
    /// management, with live measurement as the fallback.
    /// </summary>
    public class MyRibbonTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("LiveMeasRibbonTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("DataStorageRibbonTemplate") as DataTemplate;
                case 2:
                    return element.FindResource("ManagmentRibbonTemplate") as DataTemplate;
                default:
                    return element.FindResource("LiveMeasRibbonTemplate") as DataTemplate;
            }
        }
    }
    
    /// <summary>
    /// Page 0 is the table, 1 the graph and 2 the device information; other pages show the table.
    /// </summary>
    public class MeasureViewTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;
            switch (page)
            {
                case 0:
                    return element.FindResource("TableTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("GraphTemplate") as DataTemplate;
                case 2:
                    return element.FindResource("DeviceInfoTemplate") as DataTemplate;
                default:
                    return element.FindResource("TableTemplate") as DataTemplate;
            }
        }
    }

    /// <summary>
    /// Chooses the main section template for pages 0 to 4 and announces the selected page to the
    /// rest of the application.
    /// </summary>
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            int page = 0;
            if (item is int)
                page = (int)item;

            // Each time WPF asks for a template, the page number is sent as an int to recipients
            // registered under the ViewModelLocator.MyDataTemplateSelector token. It is sent
            // before the switch, so an out-of-range value such as 7 is broadcast as 7 while
            // LiveMeasTemplate is shown.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(page, ViewModel.ViewModelLocator.MyDataTemplateSelector);

            switch (page)
            {
                case 0:
                    return element.FindResource("LiveMeasTemplate") as DataTemplate;
                case 1:
                    return element.FindResource("DataStorageTemplate") as DataTemplate;
                case 2:
                    return element.FindResource("ManagmentTemplate") as DataTemplate;
                case 3:
                    return element.FindResource("SettingsTemplate") as DataTemplate;
                case 4:
                    return element.FindResource("HelpTemplate") as DataTemplate;
                default:
                    return element.FindResource("LiveMeasTemplate") as DataTemplate;
            }
        }
    }
}
