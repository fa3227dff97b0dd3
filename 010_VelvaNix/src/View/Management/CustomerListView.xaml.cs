/*
 * Code-behind for the customer list view; the constructor only loads the XAML markup.
 */
using System.Windows.Controls;
using DadexModels.Model;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for CustomerListView.xaml
    /// </summary>
    public partial class CustomerListView : UserControl
    {
        public CustomerListView()
        {
            InitializeComponent();
        }
    }
}
