using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Logic for the UserControl that displays the menu of the DataExchange in the main window CYMEMEX-Specific
    /// </summary>
    public partial class CymemexDataExchangeGeneralView : UserControl
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent builds the XAML tree, so named elements exist only after it runs.
        /// </summary>
        public CymemexDataExchangeGeneralView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
