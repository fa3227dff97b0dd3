/*
 * Backs the licence registration screen: it checks the trial period at startup, collects user,
 * company and product details, and switches between the request form and the registration step
 * through Register. A licence request goes out by clipboard text or by mail. A chosen licence file
 * is copied to the licence path. Results go back to the window as string messages: CloseTry ends
 * the dialog, CloseRestart restarts the application, and HelpMe opens help. Changes to LicenseInfo
 * re-evaluate the enablement of the two request commands.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.License.Manager.Helper;
using SELROVIA.License.Manager.Model;
using System;
using System.Windows;
using General.Security;

namespace SELROVIA.License.Manager.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class LicenceRegistrationViewModel : ViewModelBase
    {
        private LicenseInfo _licenseInfo;
        private bool _register;
        private string _infoText = Properties.Resources.CorrectSettings;
        private double? _trailPeriod;
        private string _trialText = Properties.Resources.Wait;
        private RelayCommand _tryCommand;
        private RelayCommand _licenseRequestCommand;
        private RelayCommand _freeLicenseRequestCommand;
        private RelayCommand _signInCommand;
        private RelayCommand _copyCommand;
        private RelayCommand _sendMailCommand;
        private RelayCommand _backCommand;
        private RelayCommand _resetLicenseNumberCommand;
        private RelayCommand _licenseNumberHelpCommand;
        private readonly string serviceMailAdresse = Properties.Resources.ServiceMailAdresse;

        public LicenceRegistrationViewModel()
        {
            // Runs before the trial check so LicenseInfo is never null when a command's CanExecute
            // reads it.
            InitLicenceInfo();
            try
            {
                TrialText = TrialVersion.Check30DaysTrial() ? Properties.Resources.ResumeTrial : Properties.Resources.TrialEnded;
                double? trialDays = TrialVersion.GetTrialDays();
                // Zero remaining days is shown as no trial period (null) rather than 0.
                TrailPeriod = trialDays == 0 ? null : trialDays;
            }
            catch
            {
                // If the trial check fails, the text becomes "30" followed by the DaysTrial
                // resource, and TrailPeriod keeps its null default.
                TrialText = 30 + Properties.Resources.DaysTrial;
            }
        }
        #region Properties

        public LicenseInfo LicenseInfo
        {
            get { return _licenseInfo; }

            set
            {
                _licenseInfo = value; 
            }
        }

        /// <summary>
        /// Set to true by both request commands to move to the registration step, and set back to
        /// false by BackCommand.
        /// </summary>
        public bool Register
        {
            get { return _register; }

            set
            {
                Set(ref _register, value);
            }
        }

        /// <summary>
        /// check CanExecute of command in LicensingView
        /// </summary>
        private void CheckCommandsCanExecuted()
        {
            // Called on every LicenseInfoChanged so the buttons enable as soon as the required
            // fields are filled in.
            LicenseRequestCommand?.RaiseCanExecuteChanged();
            FreeLicenseRequestCommand?.RaiseCanExecuteChanged();
        }

        public string InfoText
        {
            get { return _infoText; }

            set
            {
                Set(ref _infoText, value);
            }
        }

        public double? TrailPeriod
        {
            get
            {
                return _trailPeriod;
            }

            set
            {
                Set(ref _trailPeriod, value);
            }
        }

        public string TrialText
        {
            get { return _trialText; }

            set
            {
                Set(ref _trialText, value);
            }
        }

        #region Commands

        public RelayCommand TryCommand => _tryCommand ??
                                      (_tryCommand = new RelayCommand(TryExecute, TryCanExecute));

        private void TryExecute()
        {
            try
            {
                // A running trial just ends the dialog. An ended trial does nothing here, because
                // TryCanExecute already disables the command in that case.
                if (TrialVersion.Check30DaysTrial())
                    MessengerInstance.Send<string>(null, "CloseTry");
            }
            catch (Exception)
            {
                // When the trial check throws, trial data is saved and the application restarts to
                // pick it up.
                TrialVersion.Save();
                MessengerInstance.Send<string>(null, "CloseRestart");
            }
        }

        private static bool TryCanExecute()
        {
            try
            {
                return TrialVersion.Check30DaysTrial();
            }
            catch (Exception)
            {
                // Stays enabled when the check throws, so TryExecute can reach its
                // save-and-restart branch.
                return true;
            }
        }

        public RelayCommand LicenseRequestCommand => _licenseRequestCommand ??
         (_licenseRequestCommand = new RelayCommand(LicenseRequestExecute, LicenseRequestCanExecute));

        private void LicenseRequestExecute()
        {
            // Resets the licence number before the registration step; the free request below keeps
            // the number already entered.
            LicenseInfo.LicenseNumber.Init();
            Register = true;
        }

        private bool LicenseRequestCanExecute()
        {
            // For example, an empty company name disables the request even when the user and
            // product names are set.
            return !string.IsNullOrEmpty(LicenseInfo.UserName) && !string.IsNullOrEmpty(LicenseInfo.CompanyName) && !string.IsNullOrEmpty(LicenseInfo.ProductName);
        }

        public RelayCommand FreeLicenseRequestCommand => _freeLicenseRequestCommand ??
         (_freeLicenseRequestCommand = new RelayCommand(() => Register = true, FreeLicenseRequestCanExecute));

        private bool FreeLicenseRequestCanExecute()
        {
            // Adds the licence number's own validity check to the three name checks.
            return LicenseRequestCanExecute() && LicenseInfo.LicenseNumber.LicenseNumberIsValid;
        }

        public RelayCommand SignInCommand => _signInCommand ??
         (_signInCommand = new RelayCommand(SignInExecute));

        private void SignInExecute()
        {
            var filePath = LicenseAuthorization.LicenseFilePath;

	        var fileOpenDlg = new Microsoft.Win32.OpenFileDialog
	        {
		        Filter = Properties.Resources.LicenceFilter,
		        Title = Properties.Resources.SelectLicense
	        };

	        // Cancelling the dialog leaves everything unchanged; otherwise the chosen file
	        // overwrites any existing licence file.
	        if (fileOpenDlg.ShowDialog() == true)
            {
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filePath));

	            System.IO.File.Copy(fileOpenDlg.FileName, filePath, true);

                // Restarts only after the file is in place, so the new process finds it.
                MessengerInstance.Send<string>(null, "CloseRestart");
            }
        }

        public RelayCommand CopyCommand => _copyCommand ??
         (_copyCommand = new RelayCommand(CopyExecute));

        private void CopyExecute()
        {
            var url = new Uri("mailto:" + serviceMailAdresse);
            // The clipboard text reads "Subject: <subject>", a blank line, the request body, a
            // blank line, and then the mailto URI of the service address.
            var text = string.Concat(
                string.Concat(Properties.Resources.Subject + ": " + LicenseInfo.LicenseRequestSubjectText() + Environment.NewLine + Environment.NewLine,
                    LicenseInfo.LicenseRequestBodyText(), Environment.NewLine, Environment.NewLine), url.ToString());
            System.Windows.Clipboard.SetText(text);

            InfoText = Properties.Resources.YourTextWasCopied + Environment.NewLine +
                       Properties.Resources.PleasSendAMail + Environment.NewLine +
                       Properties.Resources.YouWillReceiveALicense;
        }

        public RelayCommand SendMailCommand => _sendMailCommand ??
         (_sendMailCommand = new RelayCommand(SendMailExecute, SendMailCanExecute));

        private void SendMailExecute()
        {
            var to = serviceMailAdresse;
            var subject = LicenseInfo.LicenseRequestSubjectText();
            var body = LicenseInfo.LicenseRequestBodyText();

            // Only the recipient, subject and body are given; the other arguments are passed as
            // null.
            EmailHelper.SendMail(to, null, null, subject, body, null);

            InfoText = Properties.Resources.YouSentYourMail + Environment.NewLine +
                      Properties.Resources.YouWillReceiveALicense;
        }

        private static bool SendMailCanExecute()
        {
            return true;
        }

        public RelayCommand BackCommand => _backCommand ??
         (_backCommand = new RelayCommand(() => Register = false));

        public RelayCommand ResetLicenseNumberCommand => _resetLicenseNumberCommand ??
         (_resetLicenseNumberCommand = new RelayCommand(() => LicenseInfo.LicenseNumber.Init(), () => LicenseInfo.LicenseNumber.IsLicenseNumberEntering));

        public RelayCommand LicenseNumberHelpCommand => _licenseNumberHelpCommand ??
                                                  (_licenseNumberHelpCommand = new RelayCommand(LicenseNumberHelpExecute));

        private void LicenseNumberHelpExecute()
        {
            // The window handles this message by opening the help view as a modal dialog.
            MessengerInstance.Send<string>(null, "HelpMe");
        }

        #endregion
        #endregion
        #region Lifetime Management

        /// <summary>
        /// Resets the license info and cleans up.
        /// </summary>
        public override void Cleanup()
        {
            // Gives the shared instance a fresh LicenseInfo for the next use before the base
            // cleanup runs.
            InitLicenceInfo();
            base.Cleanup();
        }

        #endregion

        #region Helper methods

        private void InitLicenceInfo()
        {
            LicenseInfo = new LicenseInfo();
            // Without this subscription the request commands would keep their first CanExecute
            // result while the user types.
            LicenseInfo.LicenseInfoChanged += CheckCommandsCanExecuted;
        }

        #endregion Methods
    }
}
