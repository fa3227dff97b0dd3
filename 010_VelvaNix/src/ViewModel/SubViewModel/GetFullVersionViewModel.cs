/*
 * Shows a prompt to get a full license while the license is not valid. Its command opens the
 * license window by sending a null string under LicenseWindowToken.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Helper;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class GetFullVersionViewModel : ViewModelBase
    {
        private bool _isViewVisible;
        private RelayCommand _getLicenseCommand;

        public GetFullVersionViewModel()
        {
            // Visibility is decided once here. A later change in LicenseHelper.Validation does not
            // update it.
            IsViewVisible = LicenseHelper.Validation != LicenseHelper.LicenseValidation.Valid;
        }

        #region Properties

        public bool IsViewVisible
        {
            get => _isViewVisible;
            set => Set(ref _isViewVisible, value);
        }
        #endregion

        #region Commands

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
            MessengerInstance.Send<string>(null, ViewModelLocator.LicenseWindowToken);
        }

        private bool GetLicenseCanExecute()
        {
            // Re-reads the validation state each time the command is evaluated.
            return LicenseHelper.Validation != LicenseHelper.LicenseValidation.Valid;
        }
        #endregion
    }
}
