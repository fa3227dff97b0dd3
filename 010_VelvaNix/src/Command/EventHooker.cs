using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.Command
{
    /// <summary>
    /// Hooks an event of an element (named in CommandBehavior.RoutedEventName) to the command attached
    /// to it (CommandBehavior.TheCommandToRun): the event runs the command when it can execute.
    /// </summary>
    public sealed class EventHooker
    {
        public DependencyObject ObjectWithAttachedCommand { get; set; }

        /// <summary>
        /// A handler of the event's own delegate type that runs the command.
        /// </summary>
        public Delegate GetNewEventHandlerToRunCommand(EventInfo eventInfo)
        {
            MethodInfo method = GetType().GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance);
            return Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
        }

        private void OnEventRaised(object sender, EventArgs e)
        {
            ICommand command = CommandBehavior.GetTheCommandToRun(ObjectWithAttachedCommand);
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
