/*
 * Code-behind for a UserControl whose list views show items without keeping a selection.
 */
using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for TrfInfoView.xaml
    /// </summary>
    public partial class TrfInfoView : UserControl
    {
        public TrfInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any ListView raising this event has its selection cleared at once; the resulting second
        /// event finds nothing selected.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListView lv)
            {
                lv.SelectedItem = null;
            }
        }
    }
}
