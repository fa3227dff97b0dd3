using System.Windows.Controls;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for ValueModelsListItem.xaml
    /// </summary>
    public partial class ValueModelsListItem : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first so the named XAML elements exist.
        /// </summary>
        public ValueModelsListItem()
        {
            InitializeComponent();
        }
    }
}
