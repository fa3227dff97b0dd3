/*
 * Code-behind for the site address view; the constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using DadexModels.Model;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for SiteAddressView.xaml
    /// </summary>
    public partial class SiteAddressView : UserControl
    {
        public SiteAddressView()
        {
            InitializeComponent();
        }
    }
}
