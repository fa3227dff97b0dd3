/*
 * WPF user control code-behind whose sole logic is building its markup-defined visual tree.
 */
using System.Windows.Controls;

namespace SELROVIA.License.Manager.View
{
    public partial class LicenceRegistrationView : UserControl
    {
        public LicenceRegistrationView()
        {
            InitializeComponent();
        }
    }
}
