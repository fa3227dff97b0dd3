/*
 * Attached property that lets a binding close a window: setting DialogResult to true closes the
 * window.
 */
using System.Windows;

namespace VelvaNix.Helper
{
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(DialogResultChanged));

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // False, null or a target that is not a Window does nothing.
            if (d is Window window && (bool?)e.NewValue == true)
                window.Close();
        }

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }
    }
}
