using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Logic for the UserControl displaying the general live data in the current view
    /// </summary>
    public partial class CymemexLiveGeneralView : UserControl
    {
        #region Constructor
        /// <summary>
        /// InitializeComponent loads the XAML layout, so it must run before any named element is
        /// used.
        /// </summary>
        public CymemexLiveGeneralView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
