/*
 * Code-behind for the small site view; the constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using DadexModels.Model;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for SmallSiteView.xaml
    /// </summary>
    public partial class SmallSiteView : UserControl
    {
        public SmallSiteView()
        {
            InitializeComponent();
        }
    }
}
