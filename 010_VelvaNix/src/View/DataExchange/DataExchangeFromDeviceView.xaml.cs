/*
 * A user control whose base type and content are declared in the XAML half of this partial class
 * and loaded by the constructor.
 */
using System.Windows.Controls;

namespace VelvaNix.View.DataExchange
{
    /// <summary>
    /// Interaction logic for DataExchangeFromDeviceView.xaml
    /// </summary>
    public partial class DataExchangeFromDeviceView
    {
        public DataExchangeFromDeviceView()
        {
            InitializeComponent();
        }
    }
}
