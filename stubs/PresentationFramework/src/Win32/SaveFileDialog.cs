// Stand-in for the test host: WPF's Microsoft.Win32.SaveFileDialog (see PresentationFramework.csproj).
// Nothing is shown: the dialog takes the next file name the test queued in Answers (OK), or is
// cancelled when the test queued none.
using System.Collections.Concurrent;

namespace Microsoft.Win32
{
    public sealed class SaveFileDialog : FileDialog
    {
        /// <summary>
        /// The file names the user gives in the next save dialogs, in order.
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
