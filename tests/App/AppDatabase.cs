using System;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using Tools.Interfaces;
using VelvaNix.Database;
using VelvaNix.Service;

namespace VelvaNix.Tests.App
{
    /// <summary>
    /// 010's one repository (RepositoryAccess.Repo, an SQLRepository) on a database file in a
    /// temporary folder, with the translation service the models use: the program takes the
    /// folder from Settings.Default.DatabasePath when the repository is first made, so it is set
    /// here before. The repository lives as long as the test host; tests share it, so each finds
    /// its own rows by what it wrote.
    /// Used in the WPF host (WpfHost.Run), where SQLRepository's wait cursor and dispatcher work.
    /// </summary>
    internal static class AppDatabase
    {
        private static readonly Lazy<IDataRepository> Instance = new Lazy<IDataRepository>(() =>
        {
            // Properties.Settings is internal to the program.
            var type = typeof(RepositoryAccess).Assembly.GetType("VelvaNix.Properties.Settings", true);
            var settings = type.GetProperty("Default").GetValue(null);
            type.GetProperty("DatabasePath").SetValue(settings, Directory.CreateTempSubdirectory("VelvaNix.Tests.").FullName);
            // The models translate through the service ViewModelLocator registers at start.
            if (!SimpleIoc.Default.IsRegistered<ITranslate>()) SimpleIoc.Default.Register<ITranslate, TranslateService>();
            return RepositoryAccess.Repo;
        });

        public static IDataRepository Repo => Instance.Value;
    }
}
