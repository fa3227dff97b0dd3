using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Message;
using VelvaNix.View;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.ViewModel.Settings
{
    /// <summary>
    /// Restores an archive made by AppSettingsViewModel.ArchiveDatabaseCommand. On "selectArchive"
    /// it lists the archived DBBlobModel tables; the chosen archive replaces the protocols of the
    /// database (DBBlobModel, TableReferenceModel and the Images folder) and the program restarts,
    /// as after creating the archive.
    /// </summary>
    public class SelectArchiveViewModel : ViewModelBase
    {
        private const string BlobTable = "DBBlobModel";
        private const string ReferenceTable = "TableReferenceModel";
        private ObservableCollection<TableName> _archives;
        private TableName _selectedArchive;
        private RelayCommand _restoreCommand;

        public SelectArchiveViewModel()
        {
            MessengerInstance.Register<string>(this, "selectArchive", s =>
            {
                Archives = new ObservableCollection<TableName>(((SQLRepository)RepositoryAccess.Repo).GetArchivedTables());
                new SelectArchiveView().ShowDialog();
            });
        }

        public ObservableCollection<TableName> Archives
        {
            get => _archives;
            private set => Set(ref _archives, value);
        }

        public TableName SelectedArchive
        {
            get => _selectedArchive;
            set
            {
                if (Set(ref _selectedArchive, value))
                    RestoreCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Both tables and the folder carry the archive's time stamp, e.g. "DBBlobModel2024-05-03_10.15.00"
        /// and "Images2024-05-03_10.15.00". The table names are quoted because the stamp contains '-'
        /// and '.'. The tables are restored in one transaction; an error rolls them back.
        /// </summary>
        private void RestoreArchive(string archiveTable)
        {
            var date = archiveTable.Substring(BlobTable.Length);
            var repo = (SQLRepository)RepositoryAccess.Repo;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                repo.ExecuteQuery("BEGIN;");
                foreach (var table in new[] { BlobTable, ReferenceTable })
                {
                    repo.ExecuteQuery($"DELETE FROM {table};");
                    repo.ExecuteQuery($"INSERT INTO {table} SELECT * FROM '{table}{date}';");
                    repo.ExecuteQuery($"DROP TABLE '{table}{date}';");
                }

                string path = SQLDBGeneric.GetDatabasePath();
                string imagesPath = $@"{path}\Images";
                string imagesPathArchive = $@"{path}\Images{date}";
                if (Directory.Exists(imagesPathArchive))
                {
                    if (Directory.Exists(imagesPath))
                        Directory.Delete(imagesPath, true);
                    Directory.Move(imagesPathArchive, imagesPath);
                }

                repo.ExecuteQuery("COMMIT;");
                repo.ExecuteQuery("VACUUM;");

                Mouse.OverrideCursor = null;

                Process.Start(Application.ResourceAssembly.Location, "_internal_restart_");
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                repo.ExecuteQuery("ROLLBACK");
                MessageBox.Show(string.Format("{0}\n\nType{1}\n\n{2}", Properties.Resources.ArchiveError, ex.GetType(), ex.Message));
            }
        }

        public RelayCommand RestoreCommand => _restoreCommand ?? (_restoreCommand = new RelayCommand(() =>
        {
            MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
            RestoreArchive(SelectedArchive.Archiv);
        }, () => SelectedArchive != null));

        public RelayCommand CancelCommand => new RelayCommand(() => MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow));
    }
}
