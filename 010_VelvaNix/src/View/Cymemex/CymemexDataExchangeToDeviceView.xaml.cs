/*
 * Code-behind for a UserControl whose only logic is the constructor, which loads the control's
 * XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace VelvaNix.View.Cymemex
{
    /// <summary>
    /// Interaction logic for CymemexDataExchangeToDeviceView.xaml
    /// </summary>
    public partial class CymemexDataExchangeToDeviceView : UserControl
    {
        #region Constructor
        public CymemexDataExchangeToDeviceView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
