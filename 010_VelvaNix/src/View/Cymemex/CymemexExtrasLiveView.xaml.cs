using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Logic for the UserControl that displays additional device information in the main window
    /// </summary>
    public partial class CymemexExtrasLiveView : UserControl
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent builds the XAML tree, so named elements exist only after it runs.
        /// </summary>
        public CymemexExtrasLiveView()
        {
            InitializeComponent();
        }
        
        #endregion
    }
}
