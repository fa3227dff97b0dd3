/*
 * Attached boolean property that, once set to true on a WPF Control, swallows right-button presses
 * at the tunneling preview stage, so the control and its children never get them.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.Helper
{
    public static class ControlHelper
    {
        public static readonly DependencyProperty DisableRightButtonClickProperty = DependencyProperty.
            RegisterAttached("RightButtonClickDisabled", typeof(bool), typeof(ControlHelper), new FrameworkPropertyMetadata(false, OnDisableRightButtonClickChanged));

        public static void SetDisableRightButtonClick(UIElement element, bool value)
        {
            element.SetValue(DisableRightButtonClickProperty, value);
        }

        public static bool GetDisableRightButtonClick(UIElement element)
        {
            return (bool)element.GetValue(DisableRightButtonClickProperty);
        }

        private static void OnDisableRightButtonClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // d must derive from Control, because attaching the property to any other element
            // makes this cast throw.
            var control = (Control)d;

            if ((bool)e.NewValue)
            {
                // Marking the preview event handled also stops the matching bubbling
                // MouseRightButtonDown for this control.
                control.PreviewMouseRightButtonDown += (sender, args) => { args.Handled = true; };
            }
        }
    }
}
