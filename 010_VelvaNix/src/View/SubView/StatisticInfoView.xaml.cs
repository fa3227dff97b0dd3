using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for StatisticInfoView.xaml
    /// </summary>
    public partial class StatisticInfoView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; this class adds no behaviour of its own.
        /// </summary>
        public StatisticInfoView()
        {
            InitializeComponent();
        }
    }
}
