/*
 * UserControl code-behind with no logic of its own: the constructor loads the XAML content, and
 * the class adds no fields, handlers or other members.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VelvaNix.ViewModel.Windows;
using VelvaNix.ViewModel.Common;

namespace VelvaNix.View
{
    /// <summary>
    /// Interaction logic for SelectControlListView.xaml
    /// </summary>
    public partial class SelectControlListView : UserControl
    {
        #region C'toren

        public SelectControlListView()
        {
            InitializeComponent();
        }
        
        #endregion
    }
}
