// Stand-in for the test host: WPF's Microsoft.Win32.OpenFileDialog (see PresentationFramework.csproj).
// Nothing is shown: the dialog takes the next file the test queued in Answers (OK), or is cancelled
// when the test queued none.
using System.Collections.Concurrent;

namespace Microsoft.Win32
{
    public sealed class OpenFileDialog : FileDialog
    {
        /// <summary>
        /// The files the user picks in the next open dialogs, in order.
        /// </summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        protected override bool RunDialog()
        {
            if (!Answers.TryDequeue(out var file))
                return false;
            FileName = file;
            return true;
        }
    }
}
