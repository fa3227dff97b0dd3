/*
 * Creates and restores backups of the SQLite database and its image folder. A backup copies the
 * live database to a temporary file next to it, with the repository closed during the copy. It
 * then zips that file as Database\VelvaNixDataBase.sqlite together with the top-level image files,
 * and deletes the temporary copy. A restore accepts either such a zip or a bare .sqlite file and
 * stages the database in a Backup subfolder of the database directory. It copies the staged file
 * over the live one through the same close-copy-reopen step, then removes the staging folder; both
 * public methods show a wait cursor and report the outcome in a message box.
 */
using VelvaNix.Database;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace VelvaNix.Helper
{
    public static class BackupHelper
    {
        /// <summary>
        /// Name of the temporary copy made in the database directory; it is deleted once the zip
        /// has been written.
        /// </summary>
        private const string _backupFilename = "VelvaNixDataBase.backup";
        private const string _dbFilename = "VelvaNixDataBase.sqlite";

        private const string _zipArchiveName = "VelvaNixBackup.zip";
        /// <summary>
        /// Entry name of the database inside the zip, and also its path below the Backup staging
        /// folder on restore, so UnzipArchive's check and the final copy refer to the same file.
        /// </summary>
        private const string _zipArchiveDirectory = @"Database\VelvaNixDataBase.sqlite";

        /// <summary>
        /// Returns true only when a zip was written and the temporary copy deleted; errors are
        /// caught and shown as the message-box text rather than thrown to the caller.
        /// </summary>
        public static async Task<bool> CreateBackupAsync(string path)
        {
            // Stays empty unless the archive step finishes, and the finally block uses that to
            // tell success from failure.
            string zipPath = string.Empty;
            bool success = false;
            string msg = "Something went wrong!";

            try
            {
                // Wait cursor for the whole operation; the finally block resets it on every path.
                Mouse.OverrideCursor = Cursors.Wait;

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                // Never overwrites an earlier backup. If VelvaNixBackup.zip exists it tries
                // "VelvaNixBackup (1).zip", then "(2)", and so on.
                string zipArchive = Path.Combine(path, _zipArchiveName);
                int index = 1;
                while (File.Exists(zipArchive))
                {
                    zipArchive = Path.Combine(path, string.Format("VelvaNixBackup ({0}).zip", index++));
                }

                var dbDir = SQLDBGeneric.GetDatabasePath();

                // Must run before zipping, because the zip reads this copy, not the live database
                // file.
                string buFilename = await CopyBackupAsync();

                // GetResult rethrows any exception from the archive task, so on failure the delete
                // is skipped and the exception reaches the catch below; the IsCompleted branch is
                // therefore only reached on success.
                await CreateZipArchiveAsync(dbDir, buFilename, zipArchive)
                    .ContinueWith(t =>
                    {
                        t.GetAwaiter().GetResult();
                        if (t.IsCompleted)
                        {
                            File.Delete(buFilename);
                            zipPath = Path.GetFileName(zipArchive);
                        }
                    });
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                // Runs on every path, so the user always sees a message: the success text with the
                // zip's file name, the caught exception's message, or the default text.
                Mouse.OverrideCursor = null;
                MessageBoxImage image = MessageBoxImage.Exclamation;
                if (!string.IsNullOrEmpty(zipPath))
                {
                    msg = "Your backup file\n" + zipPath + "\nwas successfully saved!";
                    image = MessageBoxImage.Asterisk;
                    success = true;
                }
                MessageBox.Show(Application.Current.MainWindow, msg, "Backup", MessageBoxButton.OK, image);
            }
            return success;
        }

        /// <summary>
        /// Closes the repository's database before copying and reopens it in finally, so the copy
        /// happens while the repository has it closed and the repository is reopened even when
        /// File.Copy throws. An existing destination file is overwritten.
        /// </summary>
        private static async Task CopyDatabaseAsync(string sourceFilename, string destFilename)
        {
            await Task.Run(() =>
            {
                ((SQLRepository)RepositoryAccess.Repo).CloseDatabase();
                try
                {
                    File.Copy(sourceFilename, destFilename, true);
                }
                finally
                {
                    ((SQLRepository)RepositoryAccess.Repo).InitDatabase();
                }
            });
        }

        /// <summary>
        /// Writes the temporary database copy under the Database entry path and each file directly
        /// inside the image folder as ImageDirectory\name; subfolders are not included, and a
        /// missing image folder yields a zip holding only the database.
        /// </summary>
        private static Task CreateZipArchiveAsync(string dbDir, string buFilename, string zipArchive)
        {
            return Task.Run(() =>
            {
                using (ZipArchive zip = ZipFile.Open(zipArchive, ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(buFilename, _zipArchiveDirectory);

                    DirectoryInfo imgDirectory = new DirectoryInfo(Path.Combine(dbDir, ImageHelper.ImageDirectory));
                    if (Directory.Exists(imgDirectory.FullName))
                    {
                        foreach (FileInfo file in imgDirectory.GetFiles())
                        {
                            string filename = Path.Combine(ImageHelper.ImageDirectory, file.Name);
                            zip.CreateEntryFromFile(file.FullName, filename);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Picks the input by extension: names whose extension contains zip in any case are
        /// unpacked, names ending in .sqlite are copied into the staging path, and anything else,
        /// null included, shows an error and returns false. For "old.ZIP" the upper-cased extension
        /// ".ZIP" contains "ZIP", so the zip branch runs.
        /// </summary>
        public static async Task<bool> RestoreBackupAsync(string filename)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            var sourcePath = Path.Combine(SQLDBGeneric.GetDatabasePath(), "Backup");
            var sourceFilename = Path.Combine(sourcePath, _zipArchiveDirectory);
            var destFilename = GetDBFilename();

            if (filename != null && Path.GetExtension(filename.ToUpperInvariant()).Contains("ZIP"))
            {
                if (UnzipArchive(filename, sourcePath))
                {
                    // Replaces the current image folder with the archive's one before the database
                    // is copied; MoveDirectoriesAsync describes what happens when the archive has
                    // none.
                    await MoveDirectoriesAsync(Path.Combine(sourcePath, ImageHelper.ImageDirectory), Path.Combine(SQLDBGeneric.GetDatabasePath(), ImageHelper.ImageDirectory));
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("No valid zip Archive!");

                    return false;
                }
            }
            else
            {
                if (filename != null && filename.EndsWith(".sqlite", StringComparison.OrdinalIgnoreCase))
                {
                    await Task.Run(() =>
                    {
                        if (!Directory.Exists(sourcePath))
                            Directory.CreateDirectory(sourcePath);

                        // Puts the bare database where the zip branch would have extracted it, so
                        // the shared copy step below reads the same path in both branches.
                        File.Copy(filename, sourceFilename, true);
                    });
                }
                else
                {
                    Mouse.OverrideCursor = null;
                    MessageBox.Show("No valid database!");

                    return false;
                }
            }
            await CopyDatabaseAsync(sourceFilename, destFilename);
            // Removes the whole staging folder, including anything extracted from the zip that was
            // not moved elsewhere.
            Directory.Delete(sourcePath, true);

            Mouse.OverrideCursor = null;
            string msg = "Your backup file" + Environment.NewLine + Path.GetFileName(filename) + Environment.NewLine + "was successfully restored!";
            MessageBox.Show(Application.Current.MainWindow, msg, "Backup", MessageBoxButton.OK, MessageBoxImage.Asterisk);

            return true;
        }

        /// <summary>
        /// Returns false without touching the disk when the archive lacks the database entry. Only
        /// after that check is an old staging folder deleted, because ExtractToDirectory throws
        /// when a file it would write already exists.
        /// </summary>
        private static bool UnzipArchive(string filename, string sourcePath)
        {
            using (ZipArchive zip = ZipFile.Open(filename, ZipArchiveMode.Read))
            {
                // The full entry path is compared, so the database must sit in the Database folder
                // that the later copy step reads from.
                if (!zip.Entries.Any(d => string.Equals(d.FullName.Replace('/', '\\'), _zipArchiveDirectory, StringComparison.OrdinalIgnoreCase)))
                    return false;

                if (Directory.Exists(sourcePath))
                    Directory.Delete(sourcePath, true);

                zip.ExtractToDirectory(sourcePath);
            }
            return true;
        }

        private static Task MoveDirectoriesAsync(string sourceDir, string destDir)
        {
            return Task.Run(() =>
            {
                // Directory.Move fails when the destination exists, so the current image folder is
                // deleted first; if the archive holds no image folder, the restore leaves no image
                // folder at all.
                if (Directory.Exists(destDir))
                    Directory.Delete(destDir, true);

                if (Directory.Exists(sourceDir))
                    Directory.Move(sourceDir, destDir);
            });
        }

        /// <summary>
        /// Copies the live database to the temporary backup file in the database directory and
        /// returns its full path, which is used for zipping and later deletion.
        /// </summary>
        private static async Task<string> CopyBackupAsync()
        {
            var buFilename = Path.Combine(SQLDBGeneric.GetDatabasePath(), _backupFilename);
            await CopyDatabaseAsync(GetDBFilename(), buFilename);
            return buFilename;
        }

        private static string GetDBFilename()
        {
            var dbDir = SQLDBGeneric.GetDatabasePath();
            return Path.Combine(dbDir, _dbFilename);
        }
    }
}
