/*
 * Shows the help window bound to the shared help view model, and closes it when a CloseHelp string
 * message arrives on the default messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.License.Manager.ViewModel;

namespace SELROVIA.License.Manager.View
{
    /// <summary>
    /// Interaction logic for HelpMeView.xaml
    /// </summary>
    public partial class HelpMeView : Window
    {
        public HelpMeView()
        {
            InitializeComponent();

            DataContext = ViewModelLocator.HelpMe;
            Messenger.Default.Register<string>(this, "CloseHelp", msg => Close());
        }
    }
}
