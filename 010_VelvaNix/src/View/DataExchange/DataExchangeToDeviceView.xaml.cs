using System.Windows;

namespace VelvaNix.View.DataExchange
{
    /// <summary>
    /// Interaction logic for DataExchangeToDeviceView.xaml
    /// </summary>
    public partial class DataExchangeToDeviceView
    {
        /// <summary>
        /// No base type is named here; the markup's root element supplies it.
        /// </summary>
        public DataExchangeToDeviceView()
        {
            InitializeComponent();
        }
    }
}
