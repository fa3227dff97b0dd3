/*
 * A user control whose content and behaviour come entirely from its XAML. The constructor only
 * loads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Dadex
{
    public partial class LiveGeneralView : UserControl
    {
        #region Constructor and destructor area

        public LiveGeneralView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
