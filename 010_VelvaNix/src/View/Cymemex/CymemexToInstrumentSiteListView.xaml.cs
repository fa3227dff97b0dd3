using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Logic for the UserControl displaying all to device exportable site in the main window CYMEMEX-Specific
    /// </summary>
    public partial class CymemexToInstrumentSiteListView : UserControl
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent builds the XAML tree, so named elements exist only after it runs.
        /// </summary>
        public CymemexToInstrumentSiteListView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
