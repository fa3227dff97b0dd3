/*
 * A user control whose layout and bindings are all in XAML, and whose constructor only loads that
 * markup.
 */
using System.Windows.Controls;

namespace VelvaNix.View.DataExchange
{
    /// <summary>
    /// Interaction logic for DataExchangeGeneralView.xaml
    /// </summary>
    public partial class DataExchangeGeneralView : UserControl
    {
        public DataExchangeGeneralView()
        {
            InitializeComponent();
        }
    }
}
