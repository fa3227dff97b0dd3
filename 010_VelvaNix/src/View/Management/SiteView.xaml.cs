/*
 * Code-behind for the site view. The constructor loads the XAML and catches any exception thrown
 * while loading, so the control is still constructed.
 */
using System.Windows;
using System.Windows.Controls;
using DadexModels.Model;
using System;

namespace VelvaNix.View.Management
{
    /// <summary>
    /// Interaction logic for SiteView.xaml
    /// </summary>
    public partial class SiteView : UserControl
    {
        public SiteView()
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception)
            {

            }
           
        }

    }
}
