/*
 * TrialVersion keeps the trial start in the current user's registry, under Software\SELROVIA\ and
 * the entry assembly's name, as value TRL holding the date "dd-MM-yyyy" in UTF-8 bytes. TrialFact
 * skips each fact on the kind of machine it is not for. Without the registry, Save and the check
 * both throw. With it, the tests walk from no entry, through a fresh trial, to expiry.
 */
using System;
using System.Reflection;
using System.Runtime.Versioning;
using System.Text;
using Microsoft.Win32;
using SELROVIA.License.Manager.Model;
using Xunit;

namespace VelvaNix.Tests.LicenseManager
{
    public class TrialVersionTests
    {
        /// <summary>The trial lives in the Windows registry: each fact runs on one kind of machine.</summary>
        private sealed class TrialFactAttribute : FactAttribute
        {
            /// <summary>
            /// Skip is set only when the machine does not match: a registry fact on a machine that
            /// is not Windows, or a no-registry fact on Windows.
            /// </summary>
            public TrialFactAttribute(bool needsRegistry)
            {
                if (needsRegistry != OperatingSystem.IsWindows())
                    Skip = needsRegistry ? "needs the Windows registry" : "for machines without the Windows registry";
            }
        }

        [TrialFact(needsRegistry: false)]
        public void WithoutTheRegistryNoTrialStartsAndTheCheckRefuses()
        {
            // LicenseHelper and the registration window take any exception from the check as no trial.
            Assert.ThrowsAny<Exception>(() => TrialVersion.Save());
            Assert.ThrowsAny<Exception>(() => TrialVersion.Check30DaysTrial());
        }

        [TrialFact(needsRegistry: true)]
        [SupportedOSPlatform("windows")]
        public void SaveStartsThirtyDaysThatCountDownToExpiry()
        {
            // The key uses the simple name, the part of the assembly's full name before the first
            // comma.
            string entry = Assembly.GetEntryAssembly().FullName.Split(',')[0];
            string keyPath = $@"Software\SELROVIA\{entry}";
            // WriteStart moves the stored start back so expiry can be tested without waiting; it
            // runs only after Save has created the key.
            void WriteStart(DateTime start)
            {
                using (var key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                    key.SetValue("TRL", Encoding.UTF8.GetBytes(start.ToString("dd-MM-yyyy")));
            }

            // false means no exception when the key is missing, so the test starts with no trial
            // entry.
            Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            try
            {
                // With no TRL value, the check throws ArgumentNullException instead of returning
                // false.
                Assert.Throws<ArgumentNullException>(() => TrialVersion.Check30DaysTrial());

                TrialVersion.Save();
                Assert.True(TrialVersion.Check30DaysTrial());
                // Just after Save, 29 or 30 days remain. A start 29 days back still passes, and 30
                // days back fails with 0 days left, so the trial ends on day 30.
                Assert.InRange(TrialVersion.GetTrialDays(), 29, 30);

                WriteStart(DateTime.Now.AddDays(-29));
                Assert.True(TrialVersion.Check30DaysTrial());

                WriteStart(DateTime.Now.AddDays(-30));
                Assert.False(TrialVersion.Check30DaysTrial());
                Assert.Equal(0, TrialVersion.GetTrialDays());
            }
            finally
            {
                // Removes the key again, so the trial this test started does not stay behind.
                Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            }
        }
    }
}
