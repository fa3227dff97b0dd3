// Stand-in for the test host: WPF's Microsoft.Win32.CommonDialog (see PresentationFramework.csproj).
// Nothing is shown: the dialog ends with the answer the test queued (see OpenFileDialog.Answers).
namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        public virtual bool? ShowDialog() => RunDialog();

        protected abstract bool RunDialog();
    }
}
