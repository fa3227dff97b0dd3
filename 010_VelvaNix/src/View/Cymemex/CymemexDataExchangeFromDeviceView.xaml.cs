using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Logic for the UserControl that displays all data to be imported from instrument CYMEMEX-Specific.
    /// </summary>
    public partial class CymemexDataExchangeFromDeviceView : UserControl
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent builds the XAML tree, so named elements exist only after it runs.
        /// </summary>
        public CymemexDataExchangeFromDeviceView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
