using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Helper;

namespace VelvaNix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Runs before InitializeComponent creates the "Locator" resource, whose static constructor
        /// reads the Cymemex arguments. A restart passes only "_internal_restart_", which leaves
        /// the Cymemex state at None.
        /// </summary>
        public App()
        {
            DispatcherHelper.Initialize();
            CymemexHelper.Instance.HasCymemexArguments(Environment.GetCommandLineArgs().Skip(1).ToArray());

            if (!string.IsNullOrEmpty(VelvaNix.Properties.Settings.Default.SelectedLanguage))
            {
                var culture = GetCultureInfo();
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
            }

            DeviceDescriptionHelper.InstallMissingDeviceDescriptions();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CymemexHelper.Instance.RegisterCymemexViews();
            new MainWindow().Show();
        }

        /// <summary>
        /// The neutral language (English) and every culture whose satellite resources ship beside
        /// the program.
        /// </summary>
        public static IEnumerable<CultureInfo> GetResourceNames()
        {
            yield return CultureInfo.GetCultureInfo("en");
            foreach (var directory in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (File.Exists(Path.Combine(directory, "VelvaNix.resources.dll")))
                {
                    yield return CultureInfo.GetCultureInfo(Path.GetFileName(directory));
                }
            }
        }

        /// <summary>
        /// The saved language, or the system's while none is saved.
        /// </summary>
        public static CultureInfo GetCultureInfo()
        {
            var name = VelvaNix.Properties.Settings.Default.SelectedLanguage;
            return string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(name);
        }

        /// <summary>
        /// Saves the language for the next start; null goes back to the system's.
        /// </summary>
        public static void SetCultureInfo(CultureInfo culture)
        {
            VelvaNix.Properties.Settings.Default.SelectedLanguage = culture?.Name ?? string.Empty;
            VelvaNix.Properties.Settings.Default.Save();
        }
    }
}
