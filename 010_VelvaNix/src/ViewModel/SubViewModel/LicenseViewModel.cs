/*
 * Fills the license window from the current license state and offers commands to close it or to
 * request a license. The constructor picks the terms once. Test shows a placeholder company and
 * "Test License", Valid shows the terms from LicenseHelper.GetLicenseTerms, and any other state
 * shows placeholders only. The license request is enabled only while the state is not Valid.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using General.Terms;
using VelvaNix.Helper;
using System.Reflection;
using System.Windows;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class LicenseViewModel : ViewModelBase
    {
        private LicenseTerms _licenseTerms;
        private RelayCommand _okCommand;
        private RelayCommand _getLicenseCommand;

        public LicenseViewModel()
        {
            switch(LicenseHelper.Validation)
            {
                case LicenseHelper.LicenseValidation.Test:
                    // The product name is the part of the entry assembly's full name before the
                    // first comma, which is its simple name; "Tool, Version=…, Culture=neutral"
                    // gives "Tool".
                    LicenseTerms = new LicenseTerms()
                    {
                        CompanyName = "---",
                        UserName = "Test License",
                        ProductName = Assembly.GetEntryAssembly().FullName.Split(',')[0]
                    };
                    break;
                case LicenseHelper.LicenseValidation.Valid:
                    LicenseTerms = LicenseHelper.GetLicenseTerms();
                    break;
                default:
                    LicenseTerms = new LicenseTerms()
                    {
                        CompanyName = "---",
                        UserName ="---",
                        ProductName = Assembly.GetEntryAssembly().FullName.Split(',')[0]
                    };
                    break;
            }
        }

        #region Properties

        public LicenseTerms LicenseTerms
        {
            get { return _licenseTerms; }
            set { Set(ref _licenseTerms, value); }
        }

        #endregion

        #region Commands

        public RelayCommand OkCommand
        {
            get
            {
                return _okCommand
                    ?? (_okCommand = new RelayCommand(OKExecute));
            }
        }

        private void OKExecute()
        {
            // Closes the window by sending a null payload under the CloseWindow token.
            MessengerInstance.Send<object>(null, ViewModelLocator.CloseWindow);
        }

        public RelayCommand GetLicenseCommand
        {
            get
            {
                return _getLicenseCommand
                    ?? (_getLicenseCommand = new RelayCommand(
                                          GetLicenseExecute,
                                          GetLicenseCanExecute));
            }
        }

        private void GetLicenseExecute()
        {
            // Sends a null string under LicenseWindowToken, the same request that
            // GetFullVersionViewModel sends.
            MessengerInstance.Send<string>(null, ViewModelLocator.LicenseWindowToken);
        }

        private static bool GetLicenseCanExecute()
        {
            return LicenseHelper.Validation != LicenseHelper.LicenseValidation.Valid;
        }

        #endregion
    }
}
