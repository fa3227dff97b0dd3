/*
 * Determines the license state. A license file on disk is checked against a public key read from
 * the application icon, and when that fails the 30-day trial is checked. Validation also writes
 * the result into LicenseLimitationModel.IsLicenseValid, so reading it has a side effect.
 * GetLicenseTerms reads the terms from the same file and key.
 */
using General.Security;
using General.Terms;
using SELROVIA.License.Manager.Model;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.View.SubView;
using System.Drawing;
using System.IO;

namespace VelvaNix.Helper
{
    public static class LicenseHelper
    {
        internal enum LicenseValidation
        {
            None = 0,
            Test = 1,
            Valid = 2,
        }

        static DialogWindow _dialog;

        /// <summary>
        /// Evaluated anew on every read, and a valid file takes precedence over the trial: file
        /// gives Valid, a running trial gives Test, otherwise None.
        /// </summary>
        internal static LicenseValidation Validation
        {
            get
            {
                if (ValidateLicenseFile)
                {
                    LicenseLimitationModel.IsLicenseValid = true;
                    return LicenseValidation.Valid;
                }
                else if (Is30DaysTrialPeriodValid())
                {
                    LicenseLimitationModel.IsLicenseValid = true;
                    return LicenseValidation.Test;
                }
                else
                {
                    LicenseLimitationModel.IsLicenseValid = false;
                    return LicenseValidation.None;
                }
            }
        }


        /// <summary>
        /// A missing file returns false without any message. A SecurityException from loading or
        /// validating shows a dialog, but only while _dialog is still null; the field is never
        /// cleared, so after any dialog has been created, later failures return false silently.
        /// </summary>
        internal static bool ValidateLicenseFile
        {
            get
            {
                // Validate PublicKey
                try
                {
                    License license = null;
                    GetPublicKeyAndLicenseFile(out string publickKey, out string licenseFile);

                    if (File.Exists(licenseFile))
                    {
                        license = License.Load(licenseFile);
                    }
                    else
                    {
                        return false; ;
                    }

                    if (license != null)
                    {
                        // Reaching true means ValidateLicense completed without throwing.
                        LicenseAuthorization.ValidateLicense(license, publickKey);
                        return true;
                    }
                    else
                    {
                        _dialog = new DialogWindow("License File not supplied!", "License Check");
                        _dialog.ShowDialog();
                    }
                    return false;
                }
                catch (System.Security.SecurityException sex)
                {
                    if (_dialog == null)
                    {
                        _dialog = new DialogWindow(sex.Message, "License Check");
                        _dialog.ShowDialog();
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// The key is extracted from the embedded bitmap resource on every call.
        /// </summary>
        private static void GetPublicKeyAndLicenseFile(out string publicKey, out string licenseFile)
        {
            // Validate PublicKey
            Bitmap image = Properties.Resources.ic_VelvaNix_32;
            publicKey = SteganographyHelper.extractText(image);
            licenseFile = LicenseAuthorization.LicenseFilePath;
        }


        /// <summary>
        /// Returns null when no license file exists; exceptions from loading or reading the terms
        /// are not caught here.
        /// </summary>
        public static LicenseTerms GetLicenseTerms()
        {
            GetPublicKeyAndLicenseFile(out string publickKey, out string licenseFile);

            if (File.Exists(licenseFile))
            {
                License license = License.Load(licenseFile);
                return LicenseAuthorization.GetValidTerms(license, publickKey);
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Any exception during the trial check counts as an expired trial.
        /// </summary>
        public static bool Is30DaysTrialPeriodValid()
        {
            try
            {
                return TrialVersion.Check30DaysTrial();
            }
            catch
            {
                return false;
            }
        }


    }
}
