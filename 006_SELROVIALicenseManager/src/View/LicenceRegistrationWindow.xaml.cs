/*
 * Hosts the licence registration view model and turns its messenger requests into window actions:
 * closing only, closing with shutdown, closing with restart, or opening help as a modal dialog.
 * CleanUp is attached in the constructor, ahead of any handler the close messages add, so
 * messenger registrations are removed and the view models are reset before shutdown or restart
 * run.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.License.Manager.ViewModel;

namespace SELROVIA.License.Manager.View
{
    /// <summary>
    /// Interaction logic for LicenceRegistrationWindow.xaml
    /// </summary>
    public partial class LicenceRegistrationWindow : Window
    {
        public LicenceRegistrationWindow()
        {
            InitializeComponent();

            DataContext = ViewModelLocator.LicenceRegistration;
            // Every way of closing, including the user closing the window, unregisters the
            // messages and resets the view models.
            Closing += CleanUp;
            RegisterMessengers();
        }

	    private void RegisterMessengers()
	    {
		    Messenger.Default.Register<string>(this, "CloseRestart", msg =>
		    {
			    // Added only on this path and just before Close, so an ordinary close does not
			    // restart.
			    Closing += Restart;
			    Close();
		    });

		    Messenger.Default.Register<string>(this, "Close", msg =>
		    {
			    Closing += ShutDown;
			    Close();
		    });

		    Messenger.Default.Register<string>(this, "CloseTry", msg => { Close(); });

		    Messenger.Default.Register<string>(this, "HelpMe", msg =>
		    {
				var helpView = new HelpMeView() { Owner = Owner };
			    helpView.ShowDialog();
		    });
		}

        private void UnregisterMessengers()
        {
            Messenger.Default.Unregister<string>(this, "CloseRestart");
            Messenger.Default.Unregister<string>(this, "Close");
            Messenger.Default.Unregister<string>(this, "CloseTry");
            Messenger.Default.Unregister<string>(this, "HelpMe");
        }

        private void CleanUp(object sender, System.ComponentModel.CancelEventArgs args)
        {
            UnregisterMessengers();
            ViewModelLocator.Cleanup();
        }

        private static void ShutDown(object sender, System.ComponentModel.CancelEventArgs args)
        {
            Application.Current.Shutdown();
        }

        private static void Restart(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // The new process starts from the Exit handler, after shutdown has finished, and is
            // skipped when the assembly location is empty.
            Application.Current.Exit += (s, a) =>
            {
                if (!string.IsNullOrEmpty(Application.ResourceAssembly.Location))
                    System.Diagnostics.Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
            };
            ShutDown(sender, args);
        }
    }
}
