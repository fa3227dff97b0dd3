/*
 * Picks the data template for the registration content: a true item selects the LicenceRegister
 * resource, while false or null selects LicenceRegistration, both looked up from the container.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELROVIA.License.Manager.Selector
{
    public class RegisterLiscenceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var frameworkElement = container as FrameworkElement;

            return (bool)(item ?? false)
                ? frameworkElement.FindResource("LicenceRegister") as DataTemplate
                : frameworkElement.FindResource("LicenceRegistration") as DataTemplate;
        }
    }
}
