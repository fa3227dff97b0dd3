/*
 * Hosts an MQTT settings control whose content template or template selector can change at run
 * time. Both overrides pass straight to the UserControl base, so template switching follows
 * standard ContentControl behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Mqtt
{
    /// <summary>
    /// Interaction logic for MqttSettingsTemplateSelectorView.xaml
    /// </summary>
    public partial class MqttSettingsTemplateSelectorView : UserControl
    {
        public MqttSettingsTemplateSelectorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeping the base call lets WPF re-apply the new template to the current content.
        /// </summary>
        protected override void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
            base.OnContentTemplateChanged(oldContentTemplate, newContentTemplate);
        }

        protected override void OnContentTemplateSelectorChanged(DataTemplateSelector oldContentTemplateSelector, DataTemplateSelector newContentTemplateSelector)
        {
            base.OnContentTemplateSelectorChanged(oldContentTemplateSelector, newContentTemplateSelector);
        }
    }
}
