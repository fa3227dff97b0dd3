/*
 * Code-behind for a UserControl whose only logic is the constructor, which loads the control's
 * XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace VelvaNix.View.DataExchange
{
    /// <summary>
    /// Interaction logic for ToInstrumentSiteListView.xaml
    /// </summary>
    public partial class ToInstrumentSiteListView : UserControl
    {
        #region Constructor
        public ToInstrumentSiteListView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
