/*
 * A user control built wholly from its XAML markup, with a constructor that only loads that
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.View.Dadex
{
    public partial class SavedGeneralView : UserControl
    {
        #region Constructor and destructor area

        public SavedGeneralView()
        {
            InitializeComponent();
        }
        #endregion

    }
}
