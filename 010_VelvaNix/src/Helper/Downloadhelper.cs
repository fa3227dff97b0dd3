/*
 * Checks for and installs ClickOnce updates of the running application, reports progress through
 * the bindable DownloadStatusText and asks the user through message boxes. When credentials are
 * present, UpdateApplication first builds an authenticating proxy and sets it as
 * WebRequest.DefaultWebProxy, the process-wide default proxy. The constructor hooks the check
 * events, CheckForUpdateAsync starts the check, and its completion handler calls BeginUpdate,
 * which hooks the update events and starts the download. When the update completes and the user
 * clicks OK, the restart callback given to the constructor runs. The two commands let the view
 * start either path.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Model;
using d = System.Deployment.Application;
using VelvaNix.Properties;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace VelvaNix.Helper
{
    public class DownloadHelper : ObservableObject
    {

        /// <summary>
        /// Runs after a successful update once the user confirms; a null callback is skipped
        /// because it is invoked with ?. only.
        /// </summary>
        private Action Restart;
        private string _downloadStatusText;
        private string _userId;
        private string _password;

        /// <summary>
        /// Holds the byte size reported by the last check that found an update.
        /// </summary>
        private long sizeOfUpdate = 0;


        public DownloadHelper(Action restart)
        {
            // Outside a ClickOnce deployment CurrentDeployment throws, so the events are hooked
            // only when this is true; UpdateApplication checks the same condition before using
            // them.
            if (d.ApplicationDeployment.IsNetworkDeployed)
            {
                d.ApplicationDeployment ad = d.ApplicationDeployment.CurrentDeployment;
                ad.CheckForUpdateCompleted += this.CheckForUpdateCompleted;
                ad.CheckForUpdateProgressChanged += this.CheckForUpdateProgressChanged;
            }

            this.Restart = restart;

        }

        public string DownloadStatusText
        {
            get => _downloadStatusText;
            // ObservableObject.Set raises PropertyChanged only when the value actually changes,
            // which refreshes any bound status label.
            set => Set(ref _downloadStatusText, value);
        }

        public string UserId
        {
            get => _userId;
            set => Set(ref _userId, value);
        }

        public string Password
        {
            get => _password;
            set => Set(ref _password, value);
        }

        public void UpdateApplication()
        {
            // The proxy is replaced only when both values are set; otherwise the current default
            // proxy stays in place.
            if (!String.IsNullOrEmpty(UserId) && !String.IsNullOrEmpty(Password))
            {
                NetworkCredential credentials = new NetworkCredential(UserId, Password);
                CustomWebProxy proxy = new CustomWebProxy("https://www.selrovia.example/fileadmin/software/", 8080)
                {
                    BypassProxyOnLocal = false
                };

                proxy.SetCredentials(credentials);

                WebRequest.DefaultWebProxy = proxy;
            }

            if (d.ApplicationDeployment.IsNetworkDeployed)
            {
                d.ApplicationDeployment ad = d.ApplicationDeployment.CurrentDeployment;

                // Returns at once, and the result arrives in CheckForUpdateCompleted through the
                // handler hooked in the constructor.
                ad.CheckForUpdateAsync();
            }
        }

        private void CheckForUpdateProgressChanged(object sender, d.DeploymentProgressChangedEventArgs e)
        {
            // Integer division truncates, so 5120 of 20480 bytes shows "5K of 20K", and anything
            // below 1024 bytes shows 0K.
            DownloadStatusText = string.Format("Downloading: {0}. {1:D}K of {2:D}K downloaded.", GetProgressString(e.State), e.BytesCompleted / 1024, e.BytesTotal / 1024);
        }

        /// <summary>
        /// Any state other than the two listed maps to "deployment manifest".
        /// </summary>
        private static string GetProgressString(d.DeploymentProgressState state)
        {
            switch (state)
            {
                case d.DeploymentProgressState.DownloadingApplicationFiles:
                    return "application files";
                case d.DeploymentProgressState.DownloadingApplicationInformation:
                    return "application manifest";
                default:
                    return "deployment manifest";
            }
        }

        private void CheckForUpdateCompleted(object sender, d.CheckForUpdateCompletedEventArgs e)
        {
            // Cleared first so that no progress text remains, whatever the outcome.
            this.DownloadStatusText = string.Empty;

            // On an error the message is shown and no update is attempted.
            if (e.Error != null)
            {
                MessageBox.Show("ERROR: Could not retrieve new version of the application. Reason: \n" + e.Error.Message + "\nPlease report this error to the system administrator.");
                return;
            }

            if (e.Cancelled == true)
            {
                MessageBox.Show(Resources.UpdateCancelled);
            }

            // Ask the user if they would like to update the application now.
            if (e.UpdateAvailable)
            {
                sizeOfUpdate = e.UpdateSizeBytes;
                // An optional update waits for OK; a required one only informs the user and then
                // always starts.
                if (!e.IsUpdateRequired)
                {
                    MessageBoxResult result =
                    MessageBox.Show(Resources.UpdateAvailable, Resources.Update, MessageBoxButton.OKCancel);

                    if (MessageBoxResult.OK == result)
                        this.BeginUpdate();
                }
                else
                {
                    // Display message indicating that a required update is present.
                    MessageBox.Show(Resources.MandatoryUpdateAvailable);
                    BeginUpdate();
                }

            }
        }


        /// <summary>
        /// Each call adds both handlers again before starting UpdateAsync.
        /// </summary>
        private void BeginUpdate()
        {

            d.ApplicationDeployment ad = d.ApplicationDeployment.CurrentDeployment;
            ad.UpdateCompleted += new AsyncCompletedEventHandler(OnUpdateCompleted);
            ad.UpdateProgressChanged += OnUpdateProgressChanged;
            ad.UpdateAsync();
        }

        private void OnUpdateProgressChanged(object sender, d.DeploymentProgressChangedEventArgs e)
        {

            // For example, 10240 of 40960 bytes at 25 percent reads "10K / 40K downloaded - 25%
            // complete".
            DownloadStatusText = string.Format("{0:D}K / {1:D}K downloaded - {2:D}% complete", e.BytesCompleted / 1024, e.BytesTotal / 1024, e.ProgressPercentage);



        }

        private void OnUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Cancellation is checked before the error, so a cancelled update never shows the
            // error box.
            if (e.Cancelled)
            {
                MessageBox.Show("The update of the application's latest version was cancelled.");
                return;
            }

            if (e.Error != null)
            {
                MessageBox.Show("ERROR: Could not install the latest version of the application. Reason: \n" + e.Error.Message + "\nPlease report this error to the system administrator.");
                return;
            }

            MessageBoxResult result =
                MessageBox.Show(Resources.ApplicationUpdated, Resources.RestartApplication, MessageBoxButton.OKCancel);

            if (MessageBoxResult.OK == result)
                Restart?.Invoke();
        }

        public RelayCommand CheckForUpdatesCommand
        {
            get
            {
                // A new command is built on every get; the false argument is MvvmLight's
                // keepTargetAlive flag.
                return new RelayCommand(() => this.UpdateApplication(), false);
            }
        }

        public RelayCommand<PasswordBox> DownloadCommand
        {
            get
            {
                // The password is taken from the PasswordBox passed as the parameter, because
                // PasswordBox.Password cannot be data-bound. After setting the proxy,
                // UpdateApplication may replace it again if the Password property is also set.
                return new RelayCommand<PasswordBox>((pswBox) =>
                {


                    // If the user id, the box or its password is missing, the command does
                    // nothing.
                    if (!String.IsNullOrEmpty(UserId) && pswBox != null && pswBox.Password?.Length > 0)
                    {
                        NetworkCredential credentials = new NetworkCredential(UserId, pswBox.Password);
                        CustomWebProxy proxy = new CustomWebProxy("https://www.selrovia.example/fileadmin/software/", 8080)
                        {
                            BypassProxyOnLocal = false
                        };

                        proxy.SetCredentials(credentials);

                        WebRequest.DefaultWebProxy = proxy;

                        this.UpdateApplication();

                    }

                }, false);
            }
        }
    }
}
