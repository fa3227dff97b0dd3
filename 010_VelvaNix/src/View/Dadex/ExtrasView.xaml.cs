/*
 * A user control defined wholly in XAML. Its constructor does nothing but load that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using System.Xml.Serialization;
using Tools;
using System.Linq.Expressions;

namespace VelvaNix.View.Dadex 
{
    /// <summary>
    /// Interaction logic for ExtrasView.xaml
    /// </summary>
    public partial class ExtrasView : UserControl
    {
        #region Constructor and destructor area

        public ExtrasView()
        {
            // Elements named in the markup can be reached only after this call has built them.
            InitializeComponent();
        }
        #endregion
    }
}
