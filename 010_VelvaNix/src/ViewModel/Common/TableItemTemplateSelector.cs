/*
 * Chooses the table row DataTemplate for a measure value from its concrete type. Templates are
 * looked up by resource key starting from the container element.
 */
using CommandCommunication.Interface;
using SELROVIA.Modbus.Models.Values;
using MqttCommunication.Models;
using System.Windows;

namespace VelvaNix.ViewModel.Common
{
    public class TableItemTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            // Anything that is not an IMeasureValue becomes null here and falls through to the
            // float template.
            switch (item as IMeasureValue)
            {
                case Hex32ModbusValue _:
                    case Hex32MqttValue _:
                    // Modbus and MQTT hex values share one template. FindResource throws if the
                    // key cannot be resolved.
                    return element.FindResource("Hex32ListItem") as DataTemplate;
                case Int32ModbusValue _:
                    return element.FindResource("Int32ListItem") as DataTemplate;
                // Unsigned 32-bit values reuse the signed Int32 template.
                case UInt32ModbusValue _:
                    return element.FindResource("Int32ListItem") as DataTemplate;
                default:
                    return element.FindResource("FloatListItem") as DataTemplate;
            }
        }  
    }
}
