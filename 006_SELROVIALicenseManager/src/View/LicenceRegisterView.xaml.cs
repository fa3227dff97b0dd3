/*
 * Code-behind for a WPF user control; its constructor only loads the control's markup layout.
 */
using System.Windows.Controls;

namespace SELROVIA.License.Manager.View
{
    public partial class LicenceRegisterView : UserControl
    {
        public LicenceRegisterView()
        {
            InitializeComponent();
        }
    }
}
