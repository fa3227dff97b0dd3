using System.IO;

namespace Tools.Extension
{
    /// <summary>
    /// Copies a folder with its files and subfolders, e.g. the database folder when it moves to a
    /// server path and back.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>
        /// Returns true once all is copied; a file that cannot be copied throws. Existing files are
        /// replaced only with overwrite set (otherwise copying them throws).
        /// </summary>
        public static bool Copy(string sourceDirectory, string destinationDirectory, bool overwrite = false)
        {
            var source = new DirectoryInfo(sourceDirectory);
            Directory.CreateDirectory(destinationDirectory);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destinationDirectory, file.Name), overwrite);
            }
            foreach (var directory in source.GetDirectories())
            {
                Copy(directory.FullName, Path.Combine(destinationDirectory, directory.Name), overwrite);
            }
            return true;
        }
    }
}
