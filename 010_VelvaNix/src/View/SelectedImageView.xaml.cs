/*
 * UserControl code-behind that only loads its XAML content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using VelvaNix.ViewModel.Common;

namespace VelvaNix.View
{
    public partial class SelectedImageView : UserControl
    {
        public SelectedImageView()
        {
            InitializeComponent();
        }
    }
}
