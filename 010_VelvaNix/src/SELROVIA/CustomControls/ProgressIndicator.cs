using System.Windows.Controls;

namespace SELROVIA.CustomControls
{
    /// <summary>
    /// Shows that work is going on: a running bar, or the progress Value of Maximum once
    /// IsIndeterminate is switched off.
    /// </summary>
    public class ProgressIndicator : ProgressBar
    {
        public ProgressIndicator()
        {
            IsIndeterminate = true;
        }
    }
}
