// Stand-in for the test host: System.Windows.Forms.MessageBox (see WindowsForms.csproj). Nothing is
// shown and nothing is decided here: each message box is recorded in Shown and answers with the next
// result the test queued in Answers, or None when the test queued none. Each overload the program
// calls passes its arguments, with WinForms' defaults for the rest, to the last one.
using System.Collections.Concurrent;

namespace System.Windows.Forms
{
    public class MessageBox
    {
        private MessageBox()
        {
        }

        /// <summary>
        /// The answers the test gives to the next message boxes, in order.
        /// </summary>
        public static ConcurrentQueue<DialogResult> Answers { get; } = new ConcurrentQueue<DialogResult>();

        /// <summary>
        /// The message boxes shown, in order.
        /// </summary>
        public static ConcurrentQueue<MessageBoxCall> Shown { get; } = new ConcurrentQueue<MessageBoxCall>();

        public static DialogResult Show(string text) =>
            Show(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);

        public static DialogResult Show(string text, string caption) =>
            Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) =>
            Show(null, text, caption, buttons, MessageBoxIcon.None);

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            Show(null, text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Shown.Enqueue(new MessageBoxCall(owner, text, caption, buttons, icon));
            return Answers.TryDequeue(out var answer) ? answer : DialogResult.None;
        }
    }

    /// <summary>
    /// A message box the program showed.
    /// </summary>
    public sealed class MessageBoxCall
    {
        internal MessageBoxCall(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Owner = owner;
            Text = text;
            Caption = caption;
            Buttons = buttons;
            Icon = icon;
        }

        public IWin32Window Owner { get; }
        public string Text { get; }
        public string Caption { get; }
        public MessageBoxButtons Buttons { get; }
        public MessageBoxIcon Icon { get; }

        public override string ToString() => $"{Caption}: {Text} [{Buttons}]";
    }
}
