/*
 * The first test places a licence file with a forged signature at LicenseFilePath, loads it, and
 * expects both validation and reading its terms to throw SecurityException; both files are deleted
 * afterwards. The second test listens on the default Messenger under the "CloseHelp" token and
 * checks that the help's close command sends there.
 */
using System.IO;
using System.Security;
using General.Security;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.License.Manager.ViewModel;
using Xunit;

namespace VelvaNix.Tests.LicenseManager
{
    public class SignedInLicenceTests
    {
        [Fact]
        public void ALicenceFileSignedInIsRefusedByTheNextCheck()
        {
            // As the registration window's SignInCommand does with the chosen file.
            string chosen = Path.GetTempFileName();
            string filePath = LicenseAuthorization.LicenseFilePath;
            File.WriteAllText(chosen, "<License><Signature>forged</Signature></License>");
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                // Overwriting replaces any licence file already at this path, and the finally
                // deletes it.
                File.Copy(chosen, filePath, true);

                // As VelvaNix's LicenseHelper checks it; the key hidden in the icon is not read (null).
                var license = General.Security.License.Load(filePath);
                // Both calls are refused for the same loaded licence, so neither path accepts the
                // forged signature.
                Assert.Throws<SecurityException>(() => LicenseAuthorization.ValidateLicense(license, null));
                Assert.Throws<SecurityException>(() => LicenseAuthorization.GetValidTerms(license, null));
            }
            finally
            {
                File.Delete(chosen);
                File.Delete(filePath);
            }
        }

        [Fact]
        public void TheHelpShowsItsTextAndCloses()
        {
            var help = new HelpMeViewModel();
            bool closed = false;
            // Only string messages with this token are caught; the finally unregisters, so the
            // shared default Messenger keeps no handler from this test.
            Messenger.Default.Register<string>(this, "CloseHelp", _ => closed = true);
            try
            {
                Assert.StartsWith("The licence validation works completely without internet access", help.InfoText);
                help.CloseCommand.Execute(null);
                Assert.True(closed);
            }
            finally
            {
                Messenger.Default.Unregister<string>(this, "CloseHelp");
            }
        }
    }
}
