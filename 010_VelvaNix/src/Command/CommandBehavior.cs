using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.Command
{
    /// <summary>
    /// Attached properties that let XAML run an ICommand when an event, named as a string, is
    /// raised on the element.
    /// </summary>
    public static class CommandBehavior
    {
        #region an ICommand to run
        /// <summary>
        /// DependencyProperty TheCommandToRun.
        /// </summary>
        public static readonly DependencyProperty TheCommandToRunProperty = DependencyProperty.RegisterAttached(
            "TheCommandToRun",
            typeof(ICommand),
            typeof(CommandBehavior),
            new FrameworkPropertyMetadata((ICommand)null));

        /// <summary>
        /// Gets the the command to run.
        /// </summary>
        /// <param name="d">The dependency object where the property is attached.</param>
        /// <returns>
        /// Returns a ICommand.
        /// </returns>
        public static ICommand GetTheCommandToRun(DependencyObject d)
        {
            return (ICommand)d.GetValue(TheCommandToRunProperty);
        }

        /// <summary>
        /// Sets the the command to run.
        /// </summary>
        /// <param name="d">The dependency object where the property will be attached.</param>
        /// <param name="value">The new value of the property.</param>
        public static void SetTheCommandToRun(DependencyObject d, ICommand value)
        {
            d.SetValue(TheCommandToRunProperty, value);
        }
        #endregion an ICommand to run

        #region Event that runs the command
        /// <summary>
        /// DependencyProperty RoutedEventName.
        /// This is the name of the attached property.
        /// </summary>
        public static readonly DependencyProperty RoutedEventNameProperty =
            DependencyProperty.RegisterAttached(
                    "RoutedEventName",
                    typeof(string),
                    typeof(CommandBehavior),
                    new FrameworkPropertyMetadata(string.Empty, OnRoutedEventNameChanged));

        /// <summary>
        /// Gets the routed event name.
        /// </summary>
        /// <param name="d">The dependency object where the property is attached.</param>
        /// <returns>
        /// Returns a string.
        /// </returns>
        public static string GetRoutedEventName(DependencyObject d)
        {
            return (string)d.GetValue(RoutedEventNameProperty);
        }

        /// <summary>
        /// Sets the name of the routed event.
        /// </summary>
        /// <param name="d">The dependency object where the property will be attached.</param>
        /// <param name="value">The new value of the property.</param>
        public static void SetRoutedEventName(DependencyObject d, string value)
        {
            d.SetValue(RoutedEventNameProperty, value);
        }

        /// <summary>
        /// This is the method that is invoked when the RoutedEventName attached property is changed.
        /// </summary>
        /// <param name="d">The dependency object on where the property changed.</param>
        /// <param name="e">The event arguments.</param>
        private static void OnRoutedEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string newRoutedEventName = (string)e.NewValue;

            // A null or empty name hooks nothing, and any earlier hook stays in place.
            if (!string.IsNullOrEmpty(newRoutedEventName))
            {
                EventHooker newHookerForRoutedEvent = new EventHooker() { ObjectWithAttachedCommand = d };
                // The lookup uses the element's runtime type and only finds public instance
                // events. An unknown name is ignored without an error.
                EventInfo evinfo = d.GetType().GetEvent(newRoutedEventName, BindingFlags.Public | BindingFlags.Instance);

                if (evinfo != null)
                {
                    // Handlers are only ever added here. Changing the name later adds a second
                    // handler, and the first one still fires.
                    evinfo.AddEventHandler(d, newHookerForRoutedEvent.GetNewEventHandlerToRunCommand(evinfo));
                }
            }
        }
        #endregion Event that runs the command
    }
}
