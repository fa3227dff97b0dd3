/*
 * A user control whose layout and bindings live entirely in its XAML, with no logic added in code.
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
    /// Interaktionslogik für ExtrasLiveView.xaml
    /// </summary>
    public partial class ExtrasLiveView : UserControl
    {
        #region Constructor and destructor area

        public ExtrasLiveView()
        {
            // This loads the content defined in the XAML, and named elements exist only after it
            // runs.
            InitializeComponent();
        }
        #endregion
    }
}
