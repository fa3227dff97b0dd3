// Stand-in for the test host: WPF's System.Windows.MessageBox (see PresentationFramework.csproj).
// Nothing is shown and nothing is decided here: each message box is recorded in Shown and answers
// with the next result the test queued in Answers, or None when the test queued none. Each overload
// the program calls passes its arguments, with WPF's defaults for the rest, to the last one.
using System.Collections.Concurrent;

namespace System.Windows
{
    public static class MessageBox
    {
        /// <summary>
        /// The answers the test gives to the next message boxes, in order.
        /// </summary>
        public static ConcurrentQueue<MessageBoxResult> Answers { get; } = new ConcurrentQueue<MessageBoxResult>();

        /// <summary>
        /// The message boxes shown, in order.
        /// </summary>
        public static ConcurrentQueue<MessageBoxCall> Shown { get; } = new ConcurrentQueue<MessageBoxCall>();

        public static MessageBoxResult Show(string messageBoxText) =>
            Show(null, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);

        public static MessageBoxResult Show(string messageBoxText, string caption) =>
            Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            Show(null, messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Show(null, messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) =>
            Show(null, messageBoxText, caption, button, icon, defaultResult, MessageBoxOptions.None);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options) =>
            Show(null, messageBoxText, caption, button, icon, defaultResult, options);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            Show(owner, messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None);

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            Shown.Enqueue(new MessageBoxCall(owner, messageBoxText, caption, button, icon, defaultResult, options));
            return Answers.TryDequeue(out var answer) ? answer : MessageBoxResult.None;
        }
    }

    /// <summary>
    /// A message box the program showed.
    /// </summary>
    public sealed class MessageBoxCall
    {
        internal MessageBoxCall(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            Owner = owner;
            Text = text;
            Caption = caption;
            Button = button;
            Icon = icon;
            DefaultResult = defaultResult;
            Options = options;
        }

        public Window Owner { get; }
        public string Text { get; }
        public string Caption { get; }
        public MessageBoxButton Button { get; }
        public MessageBoxImage Icon { get; }
        public MessageBoxResult DefaultResult { get; }
        public MessageBoxOptions Options { get; }

        public override string ToString() => $"{Caption}: {Text} [{Button}]";
    }
}
