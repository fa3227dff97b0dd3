/*
 * Code-behind for a UniformGrid cell whose layout and content come entirely from its XAML markup.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for RingItemsCell.xaml
    /// </summary>
    public partial class RingItemsCell : UniformGrid
    {
        public RingItemsCell()
        {
            InitializeComponent();
        }
    }
}
