/*
 * Code-behind for the site presenter view; the constructor does nothing but load the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using DadexModels.Model;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for SitePresenterView.xaml
    /// </summary>
    public partial class SitePresenterView : UserControl
    {
        public SitePresenterView()
        {
            InitializeComponent();
        }   
    }
}
